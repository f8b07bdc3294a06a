using Unity;
using Prism.Events;
using TalbeRia.Shared;
using TalbeRia.App.Infrastructure;
using MSINet;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// ViewModel associated to <see cref="Views.AppVersionChangeLogDialog"/>.
    /// </summary>
    public class AppVersionChangeLogViewModel : NotificationViewModelBase<Prism.Interactivity.InteractionRequest.Confirmation>
    {
        #region Private members
        private Version versionNumber;
        private string versionChangeLog;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of <see cref="AppVersionChangeLogViewModel"/>.
        /// </summary>
        /// <param name="container">
        /// Dependant <see cref="IUnityContainer"/>.
        /// </param>
        /// <param name="eventAggregator">
        /// Dependant <see cref="IEventAggregator"/>.
        /// </param>
        public AppVersionChangeLogViewModel(
            IUnityContainer container,
            IEventAggregator eventAggregator)
        {
            // SingleOrDefault throws if more than one installed product has this name; with no
            // match the version falls back to the executing assembly.
            var installedProduct = InstalledProduct.EnumerateInstalledProducts().SingleOrDefault(m => m.ProductName == "TalbeRia");

            // The installed product version wins over the assembly version when an installed entry
            // is found.
            this.ApplicationVersion = installedProduct?.Version ?? Assembly.GetExecutingAssembly().GetName().Version;

            // The change log is loaded once, at construction, from the embedded resource.
            this.GetVersionChangeLog();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current application version number.
        /// </summary>
        public Version ApplicationVersion
        {
            get { return versionNumber; }
            private set
            {
                this.SetProperty(ref versionNumber, value, nameof(ApplicationVersion));
            }
        }

        /// <summary>
        /// Gets the version change log.
        /// </summary>
        public string VersionChangeLog
        {
            get { return this.versionChangeLog; }
            private set
            {
                this.SetProperty(ref versionChangeLog, value, nameof(VersionChangeLog));
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the version change log from embedded XML file.
        /// </summary>
        public void GetVersionChangeLog()
        {
            //Load the XML file
            using (Stream releaseStream = this.GetType().Assembly.GetManifestResourceStream(Analytics.VersionChangeLog))
            {
                // XElement.Load throws if the resource stream is missing or the XML is malformed.
                XElement xelement = XElement.Load(releaseStream);

                // The cast to bool? throws when the attribute value is not a valid boolean and
                // yields null, so no match, when the attribute is absent.
                var latestRelease = xelement.Descendants(Analytics.Release)
                                        .Where(item => (bool?)item.Attribute(Analytics.Latest) == true)
                                        .FirstOrDefault();

                // With no release marked latest, VersionChangeLog keeps its previous value, which
                // is null on first load.
                if (latestRelease != null)
                {
                    // Element returns null when the release has no content element, and the next
                    // line then throws.
                    var content = latestRelease.Element(Analytics.Content);
                    //Removes any '\n' charactes from the beginning of the string
                    VersionChangeLog = content.Value.TrimStart('\n');
                }
            }
        }
        #endregion
    }
}
