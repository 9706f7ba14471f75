using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Xml;
using SHDocVw;
using mshtml;

namespace SysaBex
{
	/// <summary>
	/// Summary description for FileDownloadEventArgs.
	/// </summary>
	public class FileDownloadEventArgs
	{
		/// <summary>
		/// Cancel can be changed by a handler, while Load is fixed at construction.
		/// </summary>
		protected bool cancel;
		protected bool load;

		public FileDownloadEventArgs(bool cancel,bool load)
		{
			this.cancel = cancel;
			this.load = load;
		}
		public bool Load
		{
			get
			{
				return load;
			}
		}
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}

	}

	public class IeDriver : IDisposable
	{

		private const string ECS_IED_CAPTURE_MESSAGE = "IedCaptureMessage";
		
		public void InitializeCaptureLog( XmlTextWriter XmlCaptureWriter  )
		{
			this.IedXmlCaptureWriter = XmlCaptureWriter;
		}

		public void WriteCaptureLogMessage( string szLogMessage, int iMode )
		{
			// Logging is optional; with no writer set, every message is dropped.
			if( this.IedXmlCaptureWriter == null )
			{
				return;
			}
			
			// iMode is not used; every message is written as one element and flushed at once, so
			// the log stays complete up to the last step even if the process stops.
			this.IedXmlCaptureWriter.WriteElementString( ECS_IED_CAPTURE_MESSAGE, szLogMessage );
			this.IedXmlCaptureWriter.Flush();
		}

		private HTMLInputElement GetElement(string ElementName)
		{
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			// item(name, 0) returns the first element whose name or id matches. The cast fails if
			// that element is not an input element.
			return (mshtml.HTMLInputElement) doc.all.item( ElementName, 0);
		}

		/// <summary>
		/// Walks the frame hierarchy of the main document down to the last frame's document
		/// </summary>
		private mshtml.IHTMLDocument2 Document2FromFrameList( System.Collections.ArrayList FrameList)
		{
			IHTMLDocument2 TempDocument = (IHTMLDocument2) ieMain.Document;
			HTMLFrameBase TempFrame;
			IWebBrowser2 TempBrowser;
			foreach (string FrameName in FrameList )
			{
				// Each name is looked up with item(name, 0) in the current document, and that
				// frame's own document becomes the next level. An empty list returns the top
				// document. An unknown name gives null and fails on the cast or on the next
				// access.
				TempFrame = (HTMLFrameBase) TempDocument.all.item( FrameName, 0);
				TempBrowser = (IWebBrowser2)TempFrame;
				TempDocument = (mshtml.IHTMLDocument2) TempBrowser.Document;
			}

			//At this point, the browser's document is the very last one....
			return TempDocument;
		}

		/// <summary>
		/// IeMain is a reference to our IE Object.
		/// </summary>
		private SHDocVw.InternetExplorer ieMain = null;
		public System.Xml.XmlTextWriter IedXmlCaptureWriter = null;



		public IeDriver()
		{
			// Each driver starts its own new Internet Explorer instance. It is hidden until
			// MakeVisible(true) is called.
			this.ieMain = new InternetExplorerClass();
		}

		protected void OnBeginDownload()
		{

		}

		protected void OnCompleteDownload()
		{
		}

		/// <summary>
		/// Closes the Internet Explorer instance when this object is collected, unless Dispose
		/// closed it first.
		/// </summary>
		~IeDriver()
		{
			ieMain.Quit();
		}

		/// <summary>
		/// Closes the Internet Explorer instance now, on the calling thread.
		/// </summary>
		public void Dispose()
		{
			ieMain.Quit();
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Takes us to the url
		/// </summary>
		/// <param name="Url">The url to navigate to</param>
		/// <seealso cref="GotoUrl(string, bool)"/>
		public void GotoUrl(string Url)
		{
			GotoUrl( Url, false);
		}

		/// <summary>
		/// Takes us to the url.
		/// </summary>
		/// <param name="Url">The url to navigate to</param>
		/// <param name="Wait">Whether the function should wait for the page to be completely loaded before returning.</param>
		public void GotoUrl(string Url, bool Wait)
		{
			// Missing.Value leaves the optional Navigate2 arguments (flags, target frame, post
			// data, headers) at their defaults.
			Object Empty = System.Reflection.Missing.Value;
			Object URL = Url;
			ieMain.Navigate2( ref URL,
				ref Empty,
				ref Empty,
				ref Empty,
				ref Empty);
			
			if( Wait )
				WaitForPage();
		}

		public void MakeVisible( bool Visible )
		{
			ieMain.Visible = Visible;
		}

		public void WaitForPage()
		{
			this.WriteCaptureLogMessage( "IE Driver method WaitForPage() accessed", 0 );
			
			// Spins on the calling thread until the browser reports READYSTATE_COMPLETE and is no
			// longer busy. Both checks are needed, since a page can report complete while a
			// navigation is still pending. There is no timeout, so a page that never finishes
			// loading keeps this call running.
			do {;} while ( ( ieMain.ReadyState != SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE ) || ( ieMain.Busy ) ); 
			
			this.WriteCaptureLogMessage( "IE Driver method WaitForPage() complete", 0 );
		}

		/// <summary>
		/// Sets the values inside an editbox
		/// </summary>
		/// <param name="EditboxName">Name of the editbox you are trying to set the values for</param>
		/// <param name="Value">The value to set</param>
		public void EditboxSet( string EditboxName, string Value )
		{
			this.WriteCaptureLogMessage( "IE Driver method EditboxSet() accessed", 0 );
			HTMLInputElement htmlEditbox = GetElement(EditboxName);
			
			this.WriteCaptureLogMessage( "Setting focus on edit box '" + EditboxName + "'", 0 );
			htmlEditbox.focus();

			this.WriteCaptureLogMessage( "Setting value '" + Value + "' on edit box '" + EditboxName + "'", 0 );
			htmlEditbox.value = Value;
			
			this.WriteCaptureLogMessage( "IE Driver method EditboxSet() complete", 0 );
		}

		/// <summary>
		/// After a certain edit box has been values, if that editbox is a part of a Form, then
		/// the form can be submitted using this function.
		/// </summary>
		/// <param name="EditboxName">The name of the editbox whose parent form you wish to Submit</param>
		public void SubmitFormThatEditBoxIsIn(string EditboxName) 
		{
			this.WriteCaptureLogMessage( "IE Driver method SubmitFormThatEditBoxIsIn() accessed", 0 );

			IHTMLFormElement MyForm;
			
			HTMLInputElement MyEdit = GetElement(EditboxName);
			this.WriteCaptureLogMessage( "Retrieving form for edit box '" + EditboxName + "'", 0 );

			// A null form is logged and skipped rather than thrown. WaitForPage still runs, so it
			// returns once the current page is idle.
			MyForm = MyEdit.form; 
			this.WriteCaptureLogMessage( "retrieved form name '" + ( MyForm != null ? MyForm.name : "" ) + "'", 0 );

			if ( MyForm != null ) 
			{
				this.WriteCaptureLogMessage( "Submitting form retrieved", 0 );
				MyForm.submit();
			} 
			else
			{
				this.WriteCaptureLogMessage( "Form not found", 0 );
			}
			WaitForPage();
			
			this.WriteCaptureLogMessage( "IE Driver method SubmitFormThatEditBoxIsIn() complete", 0 );
			
			
		}
		/// <summary>
		/// Clicks the input box if you need to
		/// </summary>
		/// <param name="EditboxName"></param>
		public void EditboxClick( string EditboxName)
		{
			HTMLInputElement htmlEditbox = GetElement(EditboxName);
			htmlEditbox.click();
		}

		/// <summary>
		/// Clicks a button (or anything else, really) (and waits for it to refresh if you want it to)
		/// </summary>
		/// <param name="ButtonName">The name of the button you wish to click</param>
		/// <param name="Wait">True if you want the IE Driver to wait for the web page to load, false otherwise</param>
		public void ButtonClick( string ButtonName, bool Wait )
		{
			
			this.WriteCaptureLogMessage( "IE Driver method ButtonClick() accessed", 0 );
			HTMLInputElement htmlButton = GetElement(ButtonName);
			this.WriteCaptureLogMessage( "Clicking setting active button '" + ButtonName + "'", 0 );
			// Makes the button the active element before clicking. Its attributes, inline
			// handlers and type included, stay as they are.
			htmlButton.setActive();

			this.WriteCaptureLogMessage( "Clicking on button '" + ButtonName + "'", 0 );
			htmlButton.click();
			if( Wait )
				WaitForPage();
			this.WriteCaptureLogMessage( "IE Driver method ButtonClick() complete", 0 );
		}
		
		public void GoBack( bool Wait )
		{
			ieMain.GoBack();
			
			if( Wait )
				WaitForPage();
		}

		public bool ClickLink( string LinkName, bool Wait )
		{
		
			this.WriteCaptureLogMessage( "IE Driver method ClickLink() accessed", 0 );
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			mshtml.IHTMLElementCollection elements = doc.all; 
		    
			IEnumerator   myEnumerator = elements.GetEnumerator();
			this.WriteCaptureLogMessage( "Searching for link '" + LinkName + "'", 0 );
			while ( myEnumerator.MoveNext() )
			{ 
				IHTMLElement item = (IHTMLElement) myEnumerator.Current; 
				// tagName is compared to "A" exactly, relying on MSHTML reporting tag names in
				// upper case.
				if(item.tagName.Equals("A"))
				{
					string LinkTag = item.outerHTML;
					Console.WriteLine( "Have string outer " + LinkTag + "Link Name " + LinkName);
					// The match must start after position 0. outerHTML begins with "<a", so any
					// name found inside the tag or its text counts. The search is case-sensitive
					// here, unlike ClickIconButtonLink.
					if( LinkTag.IndexOf( LinkName ) > 0 )
					{
						this.WriteCaptureLogMessage( "Link found, clicking link '" + LinkName + "'", 0 );
						// Fixed pauses give the page time to settle before the click and after
						// loading. They add about five seconds to each successful call when Wait
						// is set.
						Thread.Sleep(3000); 						
						item.click(); 
						if( Wait )
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
						this.WriteCaptureLogMessage( "IE Driver method ClickLink() complete", 0 );
						return (true);
					}
				}
			}
			this.WriteCaptureLogMessage( "Link '" + LinkName + "' not found", 0 );
			this.WriteCaptureLogMessage( "IE Driver method ClickLink() complete", 0 );
			return (false);
		}

		public bool ClickExactLink( string LinkName, bool Wait )
		{
			this.WriteCaptureLogMessage( "IE Driver method ClickExactLink() accessed", 0 );
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			mshtml.IHTMLElementCollection elements = doc.all; 
		    
			IEnumerator   myEnumerator = elements.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{ 
				IHTMLElement item = (IHTMLElement) myEnumerator.Current; 
				if(item.tagName.ToUpper().Equals("A"))
				{
					string LinkText = item.innerHTML;
					// The inner HTML must equal LinkName exactly, including case and any markup
					// inside the anchor.
					if( LinkText.Equals(LinkName) )
					{
						Thread.Sleep(3000); 
						item.click(); 
						if( Wait )
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
						this.WriteCaptureLogMessage( "Exact link '" + LinkName + "' has been found and clicked", 0 );
						this.WriteCaptureLogMessage( "IE Driver method ClickExactLink() complete", 0 );
						return( true );
					}
				}
			}
			this.WriteCaptureLogMessage( "Exact link '" + LinkName + "' could not be found", 0 );
			this.WriteCaptureLogMessage( "IE Driver method ClickExactLink() complete", 0 );
			return( false );
		}


		public bool ClickIconButtonLink( string TargetName, string ButtonName, bool Wait )
		{
			bool TargetFound = false;

			this.WriteCaptureLogMessage( "IE Driver method ClickIconButtonLink() accessed", 0 );
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			mshtml.IHTMLElementCollection elements = doc.all; 
            
			IEnumerator   myEnumerator = elements.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{ 
				IHTMLElement item = (IHTMLElement) myEnumerator.Current; 
				if(item.tagName.ToUpper().Equals("A"))
				{
					string LinkText = item.innerHTML;
					if( LinkText.Equals(TargetName) )
					{
						TargetFound = true;
					}

					string LinkTag = item.outerHTML;
					// TargetFound stays true once set, so the first anchor at or after the one
					// whose inner HTML equals TargetName, and whose tag contains ButtonName
					// (case-insensitive, past position 0), is clicked. That can be the target
					// anchor itself.
					if(TargetFound && LinkTag.ToUpper().IndexOf(ButtonName.ToUpper()) > 0 )
					{
						this.WriteCaptureLogMessage( "Clicking button icon link name '" + item.outerHTML + "'", 0 );
						item.click();
						if( Wait )
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
						this.WriteCaptureLogMessage( "IE Driver method ClickIconButtonLink() complete", 0 );
						return(true);
					}
				}
			}
			this.WriteCaptureLogMessage( "Icon Button Link not found", 0 );
			this.WriteCaptureLogMessage( "IE Driver method ClickIconButtonLink() complete", 0 );
			return( false );

		}


		public void CheckToClickCheckbox( string CheckName, bool Wait)
		{
			this.WriteCaptureLogMessage( "IE Driver method CheckToClickCheckbox() accessed", 0 );
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			mshtml.IHTMLElementCollection elements = doc.all; 
		    
			IEnumerator   myEnumerator = elements.GetEnumerator();
			this.WriteCaptureLogMessage( "Searching for check box '" + CheckName + "'", 0 );
			while ( myEnumerator.MoveNext() )
			{ 
				IHTMLElement item = (IHTMLElement) myEnumerator.Current; 
				if(item.tagName.Equals("INPUT"))
				{
					string CheckboxTag = item.outerHTML;
					// Matches any INPUT element whose markup contains CheckName past position 0,
					// so a longer name with the same prefix can be clicked instead. Clicking
					// toggles the box rather than setting it checked.
					if( CheckboxTag.IndexOf( CheckName ) > 0 )
					{
						this.WriteCaptureLogMessage( "Check box found, clicking check box '" + CheckName + "'", 0 );
						item.click(); 
						if( Wait )
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
						this.WriteCaptureLogMessage( "IE Driver method CheckToClickCheckbox() complete", 0 );
						return;
					}
				}
			}
			this.WriteCaptureLogMessage( "Check box not found", 0 );
			this.WriteCaptureLogMessage( "IE Driver method CheckToClickCheckbox() complete", 0 );
			return;
			
		}

		
		public bool CheckPageForError( string szError )
		{
			this.WriteCaptureLogMessage( "IE Driver method CheckPageForError() accessed", 0 );
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			mshtml.IHTMLElementCollection elements = doc.all; 
		    
			IEnumerator myEnumerator = elements.GetEnumerator();

			this.WriteCaptureLogMessage( "Searching for error string '" + szError + "'", 0 );
			while ( myEnumerator.MoveNext() )
			{ 
				IHTMLElement item = (IHTMLElement) myEnumerator.Current; 
				// The search is case-insensitive and accepts a match at index 0. Because doc.all
				// includes the HTML and BODY elements, text anywhere on the page will match on an
				// outer element first.
				if( ( item.innerText != null ) && ( item.innerText.ToUpper().IndexOf( szError.ToUpper() ) >= 0 ) )
				{
					this.WriteCaptureLogMessage( "Found error string '" + szError + "'", 0 );
					this.WriteCaptureLogMessage( "IE Driver method CheckPageForError() complete", 0 );
					return( true );
				}
			}
			this.WriteCaptureLogMessage( "Error string '" + szError + "' was not found", 0 );
			this.WriteCaptureLogMessage( "IE Driver method CheckPageForError() complete", 0 );
			return( false );
		}


		/// <summary>
		/// Extracts the file names from the links on the page
		/// </summary>
		/// <param name="FileNames">An array of filenames we will extract into</param>
		/// <param name="FileTypes">An array of filetypes, to assist us in knowing what format each filenames should be</param>
		/// <param name="Wait">Not used.</param>
		public void  GetFileNames( string[] FileNames,  string[] FileTypes, bool Wait)
		{
			this.WriteCaptureLogMessage( "IE Driver method GetFileNames() accessed", 0 );
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) ieMain.Document;
			mshtml.IHTMLElementCollection elements = doc.all; 

			IEnumerator   myEnumerator = elements.GetEnumerator();
			int FileCounter = 0;
			this.WriteCaptureLogMessage( "Searching for file names for download types", 0 );
			while ( myEnumerator.MoveNext() )
			{ 
				IHTMLElement item = (IHTMLElement) myEnumerator.Current; 
				if(item.tagName.Equals("A"))
				{
					string LinkTag = item.outerHTML;
					foreach( string FileType in FileTypes)
					{
						// Null entries in FileTypes are skipped, so the caller can pass a partly
						// filled array.
						if(FileType != null )
						{
							// A single link can match several entries of FileTypes, and each match
							// adds its own entry. For example, a link containing both ".ZIP" and
							// ".EXE", with both types listed, fills two slots with the same name.
							if( LinkTag.ToUpper().IndexOf( FileType.ToUpper() ) > 0 )
							{
								this.WriteCaptureLogMessage( "Found file name '" + item.innerText + "'", 0 );
								// FileNames must be allocated by the caller with room for every
								// match. The counter is not bounded, so an extra match throws
								// IndexOutOfRangeException. Slots after the last match keep their
								// previous contents.
								FileNames[FileCounter] = item.innerText;
								FileCounter++;
							}
						}
					}
				}
			}

			this.WriteCaptureLogMessage( "IE Driver method GetFileNames() complete", 0 );
		}

		/// <summary>
		/// Sets the values inside an editbox
		/// </summary>
		/// <param name="FrameList">A list of the Frame hierarchy to get to the page you are looking at (using framesetname)</param>
		/// <param name="Editboxname">Name of the editbox you are trying to set the values for</param>
		/// <param name="Value">The value to set</param>
		public void EditBoxInFrameSet( System.Collections.ArrayList FrameList, string Editboxname, string Value )
		{
			IHTMLDocument2 TargetDocument = Document2FromFrameList( FrameList );
			// The element is looked up only in the innermost frame document. It must be an input
			// element, or the cast fails.
			mshtml.HTMLInputElement e = (HTMLInputElement) TargetDocument.all.item( Editboxname, 0);
			//now set the value in this editbox...
			e.value = Value;

		}

		/// <summary>
		/// Submits a form that sits inside a frame.
		/// </summary>
		/// <param name="FrameList">The frame list that points us to the right Framesetname.</param>
		/// <param name="FormName">The name of the form you wish to Submit</param>
		public void FormInFrameSubmit( System.Collections.ArrayList FrameList, string FormName) 
		{
			IHTMLDocument2 TargetDocument = Document2FromFrameList( FrameList );
			// FormName must name a form element in the innermost frame. Submission does not wait
			// for the new page to load.
			mshtml.IHTMLFormElement TargetForm = (IHTMLFormElement) TargetDocument.all.item( FormName, 0);
			TargetForm.submit();
		}
	}
}
