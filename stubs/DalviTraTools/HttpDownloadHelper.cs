// Stands in for the host editor: fetches resources into the presentation's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace DalviTra
{
    public static class HttpDownloadHelper
    {
        /// <summary>
        /// Fetches each address (an absolute URL, or a path relative to the application folder)
        /// and calls done with the saved files' paths in the same order, or with null when a fetch
        /// fails.
        /// </summary>
        public static void DownloadImagesToPresentation(List<string> addresses, Action<List<string>> done)
        {
            var folder = PrepareGlobalParams.CurrentPresentation.folder;
            var files = new List<string>();
            try
            {
                Directory.CreateDirectory(folder);
                using (var client = new WebClient())
                {
                    foreach (var address in addresses)
                    {
                        Uri uri;
                        if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
                        {
                            uri = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, address));
                        }
                        var file = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(uri.LocalPath));
                        client.DownloadFile(uri, file);
                        files.Add(file);
                    }
                }
            }
            catch (Exception e) when (e is WebException || e is IOException || e is UriFormatException)
            {
                files = null;
            }
            done(files);
        }
    }
}
