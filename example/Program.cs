using System;
using System.Collections;
using System.IO;
using System.Xml;
using SysaBex;

namespace SysaBex.Example
{
	/// <summary>
	/// Runs each job of IeDriver once on the pages next to the program. The browser prints each
	/// address it loads on standard output; the capture log goes to standard error.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			string Pages = Path.Combine( AppContext.BaseDirectory, "pages" );
			XmlTextWriter Log = new XmlTextWriter( Console.Error );
			Log.Formatting = Formatting.Indented;
			Log.WriteStartElement( "IedCaptureLog" );

			IeDriver Driver = new IeDriver();
			Driver.InitializeCaptureLog( Log );
			Driver.MakeVisible( true );

			Driver.GotoUrl( Path.Combine( Pages, "start.html" ), true );
			Console.WriteLine( "GotoUrl: start page loaded" );
			Driver.EditboxSet( "customer", "Ada Lovelace" );
			Driver.SubmitFormThatEditBoxIsIn( "customer" );
			Console.WriteLine( "SubmitFormThatEditBoxIsIn: customer sent" );
			Driver.GoBack( true );
			Console.WriteLine( "GoBack: on the start page again: " + Driver.CheckPageForError( "Order form" ) );
			Driver.CheckToClickCheckbox( "express", true );
			Driver.ButtonClick( "send", true );
			Console.WriteLine( "ButtonClick: sent with express checked" );
			Driver.GoBack( true );
			Driver.EditboxClick( "note" );
			Console.WriteLine( "EditboxClick: note clicked" );
			Console.WriteLine( "CheckPageForError 'order FORM': " + Driver.CheckPageForError( "order FORM" ) );
			Console.WriteLine( "CheckPageForError 'Server error': " + Driver.CheckPageForError( "Server error" ) );
			Console.WriteLine( "ClickLink 'second.html': " + Driver.ClickLink( "second.html", true ) );
			Driver.GoBack( true );
			Console.WriteLine( "ClickExactLink 'Help': " + Driver.ClickExactLink( "Help", true ) );
			Driver.GoBack( true );
			Console.WriteLine( "ClickIconButtonLink 'Report', 'print': " + Driver.ClickIconButtonLink( "Report", "print", true ) );
			Driver.GoBack( true );

			string[] FileNames = new string[2];
			Driver.GetFileNames( FileNames, new string[] { ".zip", ".exe" }, false );
			Console.WriteLine( "GetFileNames: " + string.Join( ", ", FileNames ) );

			Driver.GotoUrl( Path.Combine( Pages, "frames.html" ), true );
			ArrayList Frames = new ArrayList { "main" };
			Driver.EditBoxInFrameSet( Frames, "city", "Paris" );
			Driver.FormInFrameSubmit( Frames, "search" );
			Console.WriteLine( "FormInFrameSubmit: city sent from the frame" );

			Driver.Dispose();
			Log.WriteEndElement();
			Log.Flush();
		}
	}
}
