using System;
using System.Collections;
using System.IO;
using System.Xml;
using SysaBex;
using Xunit;

// Each test reads what the visible browser prints on standard output, so none run side by side.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace SysaBex.Tests
{
	/// <summary>
	/// Drives IeDriver as a caller does, on small pages written into a temporary folder.
	/// </summary>
	public class IeDriverTests : IDisposable
	{
		private static readonly string Pages = WritePages();
		private readonly TextWriter Original = Console.Out;
		private readonly StringWriter Screen = new StringWriter();
		private readonly StringWriter Log = new StringWriter();
		private readonly XmlTextWriter LogWriter;
		private readonly IeDriver Driver = new IeDriver();

		public IeDriverTests()
		{
			Console.SetOut( Screen );
			LogWriter = new XmlTextWriter( Log );
			LogWriter.WriteStartElement( "Log" );
			Driver.InitializeCaptureLog( LogWriter );
			Driver.GotoUrl( Page( "start.html" ), true );
			Driver.MakeVisible( true );
		}

		public void Dispose()
		{
			Console.SetOut( Original );
			Driver.Dispose();
		}

		private static string WritePages()
		{
			string Folder = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText( Path.Combine( Folder, "start.html" ), "<html><head><title>Start</title></head><body><p>Start &amp; welcome</p>"
				+ "<form name=\"search\" action=\"second.html\"><input name=\"q\"><input type=\"checkbox\" name=\"agree\" value=\"yes\">"
				+ "<input type=\"submit\" name=\"go\" value=\"Go\"></form><input name=\"loose\">"
				+ "<a href=\"second.html\">Second</a><a href=\"second.html#help\">Help</a><a href=\"second.html#report\">Report</a>"
				+ "<a href=\"second.html?view=print\"><img alt=\"print\"></a><a href=\"f/setup.exe\">setup.exe</a><a href=\"f/data.zip\">data.zip</a></body></html>" );
			File.WriteAllText( Path.Combine( Folder, "second.html" ), "<html><body><p>Second page</p></body></html>" );
			File.WriteAllText( Path.Combine( Folder, "frames.html" ), "<html><frameset><frame name=\"main\" src=\"framed.html\"></frameset></html>" );
			File.WriteAllText( Path.Combine( Folder, "framed.html" ), "<html><body><form name=\"inner\" action=\"second.html\"><input name=\"city\"></form></body></html>" );
			return Folder;
		}

		private static string Page( string Name )
		{
			return Path.Combine( Pages, Name );
		}

		/// <summary>
		/// The address the browser loaded last, as it printed it.
		/// </summary>
		private string LastAddress()
		{
			return Array.FindLast( Screen.ToString().Split( Environment.NewLine ), Line => Line.StartsWith( "file:" ) );
		}

		[Fact]
		public void GotoUrlLoadsThePageThatLaterCallsReadAndLogsEachStep()
		{
			Assert.True( Driver.CheckPageForError( "START & WELCOME" ) );
			Assert.False( Driver.CheckPageForError( "Second page" ) );
			Driver.GotoUrl( Page( "second.html" ) );
			Assert.True( Driver.CheckPageForError( "Second page" ) );
			Assert.Contains( "<IedCaptureMessage>IE Driver method WaitForPage() complete</IedCaptureMessage>", Log.ToString() );
			Assert.Contains( "<IedCaptureMessage>Found error string 'Second page'</IedCaptureMessage>", Log.ToString() );
		}

		[Fact]
		public void MakeVisiblePrintsEachAddressLoadedAndHiddenIsSilent()
		{
			Driver.GotoUrl( Page( "second.html" ) );
			Assert.Equal( new Uri( Page( "second.html" ) ).AbsoluteUri, LastAddress() );
			Driver.MakeVisible( false );
			Driver.GotoUrl( Page( "start.html" ) );
			Assert.Equal( new Uri( Page( "second.html" ) ).AbsoluteUri, LastAddress() );
		}

		[Fact]
		public void EditboxSetThenSubmitSendsTheValueAndGoBackReturns()
		{
			Driver.EditboxSet( "q", "hello world" );
			Driver.SubmitFormThatEditBoxIsIn( "q" );
			Assert.EndsWith( "/second.html?q=hello%20world", LastAddress() );
			Assert.True( Driver.CheckPageForError( "Second page" ) );
			Driver.GoBack( true );
			Assert.True( Driver.CheckPageForError( "Start" ) );
		}

		[Fact]
		public void CheckboxClickThenButtonClickSubmitsTheBoxChecked()
		{
			Driver.CheckToClickCheckbox( "agree", false );
			Driver.ButtonClick( "go", true );
			Assert.EndsWith( "/second.html?q=&agree=yes", LastAddress() );
		}

		[Fact]
		public void EditboxClickFlipsACheckBoxAndSubmitsWithASubmitButton()
		{
			Driver.EditboxClick( "agree" );
			Driver.EditboxClick( "agree" );
			Driver.EditboxClick( "go" );
			Assert.EndsWith( "/second.html?q=", LastAddress() );
		}

		[Fact]
		public void LinksAreFollowedByMarkupByExactTextAndByIconAfterTheTarget()
		{
			Assert.True( Driver.ClickLink( "second.html", false ) );
			Assert.EndsWith( "/second.html", LastAddress() );
			Driver.GoBack( false );
			Assert.True( Driver.ClickExactLink( "Help", false ) );
			Assert.EndsWith( "/second.html#help", LastAddress() );
			Driver.GoBack( false );
			Assert.True( Driver.ClickIconButtonLink( "Report", "PRINT", false ) );
			Assert.EndsWith( "/second.html?view=print", LastAddress() );
		}

		[Fact]
		public void MissingLinksReturnFalse()
		{
			Assert.False( Driver.ClickLink( "third.html", true ) );
			Assert.False( Driver.ClickExactLink( "help", true ) );
			Assert.False( Driver.ClickIconButtonLink( "Nothing", "print", true ) );
			Assert.Null( LastAddress() );
		}

		[Fact]
		public void GetFileNamesFillsTheNextSlotForEachLinkOfAListedType()
		{
			string[] Names = new string[3];
			Driver.GetFileNames( Names, new string[] { null, ".ZIP", ".exe" }, false );
			Assert.Equal( new string[] { "setup.exe", "data.zip", null }, Names );
			Assert.Throws<IndexOutOfRangeException>( () => Driver.GetFileNames( new string[1], new string[] { ".zip", ".exe" }, false ) );
		}

		[Fact]
		public void EditBoxInFrameSetThenFormInFrameSubmitSendsTheValueFromTheFrame()
		{
			Driver.GotoUrl( Page( "frames.html" ), true );
			ArrayList Frames = new ArrayList { "main" };
			Driver.EditBoxInFrameSet( Frames, "city", "Paris" );
			Driver.FormInFrameSubmit( Frames, "inner" );
			Assert.EndsWith( "/second.html?city=Paris", LastAddress() );
		}

		[Fact]
		public void ANameThatIsNotAnInputElementThrowsInvalidCast()
		{
			Assert.Throws<InvalidCastException>( () => Driver.EditboxSet( "search", "x" ) );
		}

		[Fact]
		public void SubmitOfAnEditBoxWithNoFormLogsFormNotFound()
		{
			Driver.SubmitFormThatEditBoxIsIn( "loose" );
			Assert.Contains( "<IedCaptureMessage>Form not found</IedCaptureMessage>", Log.ToString() );
			Assert.Equal( "", Screen.ToString() );
		}

		[Fact]
		public void CaptureLogWithNoWriterWritesNothing()
		{
			string Before = Log.ToString();
			Driver.InitializeCaptureLog( null );
			Driver.WriteCaptureLogMessage( "dropped", 0 );
			Driver.WaitForPage();
			Assert.Equal( Before, Log.ToString() );
		}
	}
}
