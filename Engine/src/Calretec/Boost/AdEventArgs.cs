/*
 * Cancelable event data holding a URL that is fixed at construction and exposed read-only.
 */
namespace Calretec.Boost
{
	public class AdEventArgs : System.ComponentModel.CancelEventArgs
	{
		private string _url;

		public AdEventArgs(string url)
		{
			this._url = url;
		}

		public string Url
		{
			get { return this._url; }
		}
	}
}
