// Test helper: under Mono the tests have no PresentationFramework or PresentationCore. The GHS
// wizard's models and the services it calls name three non-visual types of them:
// ValidationResult (the validation errors of Product, Supplier and the editor's general tab),
// ThemeInfo (read with the module's other assembly attributes, e.g. by its resources) and
// ImageSource (in the signature of IPrinterManagementService; no image is made here). They are
// defined here, from their callers, and this assembly is handed out when the runtime looks for
// one of those two libraries. No visual type is defined, so views, brushes, colours and anything
// built on them still cannot load.
using System;
using System.Reflection;

namespace System.Windows.Controls
{
    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent)
        {
            IsValid = isValid;
            ErrorContent = errorContent;
        }

        public bool IsValid { get; }

        public object ErrorContent { get; }
    }
}

namespace System.Windows
{
    public enum ResourceDictionaryLocation
    {
        None = 0,
        SourceAssembly = 1,
        ExternalAssembly = 2
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
            ThemeDictionaryLocation = themeDictionaryLocation;
            GenericDictionaryLocation = genericDictionaryLocation;
        }

        public ResourceDictionaryLocation ThemeDictionaryLocation { get; }

        public ResourceDictionaryLocation GenericDictionaryLocation { get; }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace TalbeRia.Tests.GHSWizard
{
    internal static class MonoWpfStandIn
    {
        /// <summary>
        /// Runs when the test assembly loads, before any test can ask for those libraries (a
        /// failed load is not retried).
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var name = new AssemblyName(e.Name).Name;
                return name == "PresentationFramework" || name == "PresentationCore" ? typeof(MonoWpfStandIn).Assembly : null;
            };
        }
    }
}
