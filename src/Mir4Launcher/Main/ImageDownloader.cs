/*
 * Fetches background images from the server in Settings.ServerURL and supplies a one-pixel
 * placeholder image. UpdateBgImageList reads the list in background.json and downloads each listed
 * URL relative to the server address. It turns the bytes into images with MainViewModel.LoadImage
 * and passes the images, with their paths, to the caller on the UI thread. Any error ends the
 * download and is written to the log.
 */
using Launcher;
using Mir4Launcher.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Mir4Launcher.Main
{
    /// <summary>
    /// Fetches the background images that the patch server lists in background.json.
    /// </summary>
    public sealed class ImageDownloader
    {
        private static readonly ImageDownloader _Instance = new ImageDownloader();

        public static ImageDownloader Instance => _Instance;

        /// <summary>
        /// Downloads off the UI thread, then hands each image with its DownloadTarget.Path to the
        /// callback on the UI thread. On failure the callback is not called.
        /// </summary>
        public void UpdateBgImageList(Action<List<(BitmapImage Image, string Path)>> callback)
        {
            // Taken before Task.Run so that the worker can hand the result back to the UI thread.
            var dispatcher = Application.Current.Dispatcher;
            var serverUri = new Uri(Settings.Default.ServerURL);
            Task.Run(() =>
            {
                try
                {
                    using (var client = new HttpClient())
                    {
                        // The blocking GetResult calls run on a pool thread, not on the UI thread.
                        var targets = JsonConvert.DeserializeObject<List<DownloadTarget>>(
                            client.GetStringAsync(new Uri(serverUri, "background.json")).GetAwaiter().GetResult());
                        var imageList = new List<(BitmapImage Image, string Path)>();
                        // Images download one after another; a single failed image drops the whole
                        // list, because the catch is outside the loop.
                        foreach (var target in targets)
                            imageList.Add((MainViewModel.LoadImage(client.GetByteArrayAsync(new Uri(serverUri, target.URL)).GetAwaiter().GetResult()), target.Path));
                        dispatcher.Invoke(() => callback(imageList));
                    }
                }
                catch (Exception ex)
                {
                    PrintLog.ExceptionLog(ex, "ImageDownloader.UpdateBgImageList()", serverUri.ToString());
                }
            });
        }
    }

    public static class ImageResources
    {
        /// <summary>
        /// A blank 1x1 image.
        /// </summary>
        public static readonly BitmapImage EmptyBitmap = CreateEmptyBitmap();

        private static BitmapImage CreateEmptyBitmap()
        {
            var encoder = new PngBitmapEncoder();
            // Four zero bytes make one Bgra32 pixel, with a stride of 4 bytes, at 96 DPI.
            encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4)));
            using (var mem = new MemoryStream())
            {
                encoder.Save(mem);
                return MainViewModel.LoadImage(mem.ToArray());
            }
        }
    }
}
