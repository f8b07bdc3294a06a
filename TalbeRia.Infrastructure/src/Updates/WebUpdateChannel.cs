/*
 * Fetches an XML update list from a web address and downloads the files it names. CheckForUpdates
 * probes a fixed list file under the channel's uploads folder with a HEAD request, then turns each
 * product's update elements into Update objects that point into the same folder. DownloadUpdates
 * fetches those files one by one into temp paths, marks each success on its Update, and returns
 * the marked ones.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Collections.Generic;

namespace TalbeRia.Infrastructure.Updates
{
    public sealed class WebUpdateChannel : IUpdateChannel
    {
        private string _name;
        private Uri _address;

        public WebUpdateChannel(string name, string address)
        {
            this.Name = name;
            this.Address = new Uri(address);
        }

        public string Name
        {
            get { return this._name; }
            private set { this._name = value; }
        }

        public Uri Address
        {
            get { return this._address; }
            private set { this._address = value; }
        }

        public Task<Update[]> CheckForUpdates()
        {
            return Task.Run(() => 
            {
                var file = "update_01.s10su";
                // The relative part starts with the base path, so a base whose path is /feed
                // resolves to /feed/uploads/ followed by the file name on the same host.
                var uri = new Uri(this.Address, this.Address.PathAndQuery + "/uploads/" + file);

                // When the probe fails for any reason, the result is an empty array rather than an
                // exception.
                if (!IsValidOrSecureUri(uri))
                {
                    return new Update[0];
                }

                var xDoc = XDocument.Load(uri.ToString());
                var updates = new List<Update>();

                foreach (var productElem in xDoc.Root.Elements("product"))
                {
                    // A missing attribute makes .Value throw, and an unknown type name makes
                    // Enum.Parse throw; either one faults the returned task.
                    var displayName = productElem.Attribute("displayName").Value;
                    foreach (var updateElem in productElem.Elements("update"))
                    {
                        var version = new Version(updateElem.Attribute("version").Value);
                        var updateType = (UpdateType)Enum.Parse(typeof(UpdateType), updateElem.Attribute("type").Value);
                        var filename = updateElem.Attribute("filename").Value;
                        var newUri = new Uri(this.Address, this.Address.PathAndQuery + "/uploads/" + filename);

                        updates.Add(new Update(displayName, version, newUri, filename, updateType));
                    }
                }

                return updates.ToArray();
            });
        }

        public Task<Update[]> DownloadUpdates(Update[] updates, IProgress<int> progress)
        {
            return Task.Run(async () =>
            {
                using (var client = new WebClient())
                {
                    if (progress != null)
                    {
                        client.DownloadProgressChanged += 
                            (s, e) => progress.Report(e.ProgressPercentage);
                    }
                    // Downloads run one after another because a single WebClient cannot run two
                    // operations at once, so progress percentages restart for each file.
                    foreach (var update in updates)
                    {
                        var result = await this.DownloadUpdate(client, update);
                        if (result != null)
                        {
                            update.SetDownloaded(result);
                        }
                    }
                }

                // Filtering on IsDownloaded also keeps updates that were already marked downloaded
                // before this call.
                return updates.Where(c => c.IsDownloaded).ToArray();
            });
        }

        private async Task<string> DownloadUpdate(WebClient client, Update update)
        {
            var filename = string.Empty;
            var completed = false;
            // The temp name takes the update's extension, so a Filename ending in .msi gives a
            // temp path ending in .msi; any old file at that path is removed first.
            filename = this.GetLocalTempFilename(update);
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            // Up to three attempts; any exception just moves on to the next try.
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    await client.DownloadFileTaskAsync(update.Address, filename);
                    completed = true;
                    break;
                }
                catch (Exception)
                {
                }
            }
            // After three failures the partial file is deleted and null is returned, which
            // DownloadUpdates treats as not downloaded.
            if (!completed)
            {
                File.Delete(filename);
                filename = null;
            }
            return filename;
        }

        private string GetLocalTempFilename(Update update)
        {
            return Path.ChangeExtension(Path.GetTempFileName(), Path.GetExtension(update.Filename));
        }

        private static bool IsValidOrSecureUri(Uri uri)
        {
            try
            {
                // Only an HTTP 200 reply counts. Error statuses, which GetResponse raises as
                // exceptions, and every other error return false.
                var request = WebRequest.Create(uri) as HttpWebRequest;
                request.Method = "HEAD";
                var response = (request.GetResponse() as HttpWebResponse);
                response.Close();
                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch
            {
                return false;
            }
        }
    }
}
