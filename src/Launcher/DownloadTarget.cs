/*
 * Holds a pair of strings, Path and URL, as plain settable properties with no validation, nulls
 * included.
 */
namespace Launcher
{
    public sealed class DownloadTarget
    {
        private string _Path;
        private string _URL;

        public string Path
        {
            get => this._Path;
            set => this._Path = value;
        }

        public string URL
        {
            get => this._URL;
            set => this._URL = value;
        }
    }
}
