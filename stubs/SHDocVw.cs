// A stand-in for Internet Explorer's automation interop (SHDocVw), for machines without Internet
// Explorer or COM. The window is not shown: it loads pages from disk or over http(s), synchronously,
// and while it is visible it prints each address it loads. No script, no images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using mshtml;

namespace SHDocVw
{
	public enum tagREADYSTATE
	{
		READYSTATE_COMPLETE = 4
	}

	/// <summary>
	/// A browser that shows a page: here, a frame element.
	/// </summary>
	public interface IWebBrowser2
	{
		object Document { get; }
	}

	public interface InternetExplorer
	{
		object Document { get; }
		bool Visible { get; set; }
		tagREADYSTATE ReadyState { get; }
		bool Busy { get; }
		void Navigate2( ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers );
		void GoBack();
		void Quit();
	}

	/// <summary>
	/// The browser window. Every page it loads is remembered for GoBack.
	/// </summary>
	public class InternetExplorerClass : InternetExplorer
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly List<Uri> history = new List<Uri>();
		private HTMLDocument page;

		public object Document { get { return page; } }
		public bool Visible { get; set; }
		public tagREADYSTATE ReadyState { get { return tagREADYSTATE.READYSTATE_COMPLETE; } }
		public bool Busy { get { return false; } }

		/// <summary>
		/// Loads the address in URL: a plain path, a file: address, or http and https.
		/// </summary>
		public void Navigate2( ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers )
		{
			string Address = (string) URL;
			Show( Address.Contains( "://" ) ? new Uri( Address ) : new Uri( "file://" + Path.GetFullPath( Address ) ) );
		}

		public void GoBack()
		{
			if( history.Count < 2 )
			{
				throw new InvalidOperationException( "There is no previous page" );
			}
			history.RemoveAt( history.Count - 1 );
			page = Load( history[history.Count - 1], Show );
		}

		public void Quit()
		{
		}

		private void Show( Uri Address )
		{
			history.Add( Address );
			page = Load( Address, Show );
		}

		/// <summary>
		/// Reads and parses the page at Address; Show is how the browser showing it loads the next page.
		/// </summary>
		internal HTMLDocument Load( Uri Address, Action<Uri> Show )
		{
			if( Visible )
			{
				Console.WriteLine( Address.AbsoluteUri );
			}
			string Html = Address.IsFile ? File.ReadAllText( Address.LocalPath ) : client.GetStringAsync( Address ).Result;
			return new HTMLDocument( this, Address, Html, Show );
		}
	}
}
