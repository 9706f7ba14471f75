// A stand-in for Internet Explorer's automation interop (mshtml), for machines without Internet
// Explorer or COM. A page is parsed with HtmlAgilityPack and every element keeps its state in the
// parsed page, so what one call sets, the next reads. No script, no layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using SHDocVw;

namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLElementCollection all { get; }
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		object item( object name, object index );
	}

	public interface IHTMLElement
	{
		string tagName { get; }
		string outerHTML { get; }
		string innerHTML { get; }
		string innerText { get; }
		void click();
	}

	public interface IHTMLFormElement
	{
		string name { get; }
		void submit();
	}

	/// <summary>
	/// A loaded page: its address, its parsed markup, and how the browser showing it loads the next.
	/// </summary>
	public class HTMLDocument : IHTMLDocument2, IHTMLElementCollection
	{
		internal readonly InternetExplorerClass window;
		internal readonly Action<Uri> show;
		private readonly Uri address;
		private readonly HtmlDocument page = new HtmlDocument();
		private readonly Dictionary<HtmlNode, HTMLElement> elements = new Dictionary<HtmlNode, HTMLElement>();

		internal HTMLDocument( InternetExplorerClass window, Uri address, string html, Action<Uri> show )
		{
			this.window = window;
			this.address = address;
			this.show = show;
			page.LoadHtml( html );
		}

		/// <summary>
		/// Every element of the page, in document order.
		/// </summary>
		public IHTMLElementCollection all
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// The index-th element whose id or name is name, or null.
		/// </summary>
		public object item( object name, object index )
		{
			return Elements().Where( e => e.node.Id == (string) name || e.node.GetAttributeValue( "name", null ) == (string) name ).Skip( (int) index ).FirstOrDefault();
		}

		public IEnumerator GetEnumerator()
		{
			return Elements().GetEnumerator();
		}

		private IEnumerable<HTMLElement> Elements()
		{
			return page.DocumentNode.Descendants().Where( n => n.NodeType == HtmlNodeType.Element ).Select( Wrap );
		}

		/// <summary>
		/// The one element object of a node: only INPUT, FORM, FRAME and IFRAME have their own kinds.
		/// </summary>
		internal HTMLElement Wrap( HtmlNode Node )
		{
			if( !elements.TryGetValue( Node, out HTMLElement Element ) )
			{
				switch( Node.Name )
				{
					case "input": Element = new HTMLInputElement(); break;
					case "form": Element = new HTMLFormElement(); break;
					case "frame":
					case "iframe": Element = new HTMLFrameBase(); break;
					default: Element = new HTMLElement(); break;
				}
				Element.document = this;
				Element.node = Node;
				elements[Node] = Element;
			}
			return Element;
		}

		internal Uri Resolve( string Address )
		{
			return new Uri( address, Address );
		}
	}

	/// <summary>
	/// Any element; an anchor with href, clicked, makes the browser showing its page load href.
	/// </summary>
	public class HTMLElement : IHTMLElement
	{
		internal HTMLDocument document;
		internal HtmlNode node;

		public string tagName { get { return node.Name.ToUpperInvariant(); } }
		public string outerHTML { get { return node.OuterHtml; } }
		public string innerHTML { get { return node.InnerHtml; } }
		public string innerText { get { return HtmlEntity.DeEntitize( node.InnerText ); } }

		public virtual void click()
		{
			if( node.Name == "a" && node.Attributes["href"] != null )
			{
				document.show( document.Resolve( node.Attributes["href"].Value ) );
			}
		}
	}

	public class HTMLInputElement : HTMLElement
	{
		public string value
		{
			get
			{
				return node.GetAttributeValue( "value", "" );
			}
			set
			{
				node.SetAttributeValue( "value", value );
			}
		}

		public IHTMLFormElement form
		{
			get
			{
				return (IHTMLFormElement) node.Ancestors( "form" ).Select( document.Wrap ).FirstOrDefault();
			}
		}

		private string type { get { return node.GetAttributeValue( "type", "text" ).ToLowerInvariant(); } }
		private bool isChecked { get { return node.Attributes["checked"] != null; } }

		/// <summary>
		/// What a submit of its form sends for this field, or null for nothing.
		/// </summary>
		internal string submitted
		{
			get
			{
				if( type == "submit" || type == "button" || type == "image" || type == "reset" )
				{
					return null;
				}
				if( type == "checkbox" || type == "radio" )
				{
					return isChecked ? node.GetAttributeValue( "value", "on" ) : null;
				}
				return value;
			}
		}

		public void focus()
		{
		}

		public void setActive()
		{
		}

		/// <summary>
		/// A check box flips, a radio button is set, a submit or image input submits its form.
		/// </summary>
		public override void click()
		{
			if( type == "checkbox" && isChecked )
			{
				node.Attributes.Remove( "checked" );
			}
			else if( type == "checkbox" || type == "radio" )
			{
				node.SetAttributeValue( "checked", "checked" );
			}
			else if( type == "submit" || type == "image" )
			{
				form?.submit();
			}
		}
	}

	internal class HTMLFormElement : HTMLElement, IHTMLFormElement
	{
		public string name { get { return node.GetAttributeValue( "name", "" ); } }

		/// <summary>
		/// Loads the form's action, or the page's own address, with the named fields as a GET query.
		/// </summary>
		public void submit()
		{
			IEnumerable<HTMLInputElement> Fields = node.Descendants( "input" ).Select( document.Wrap ).Cast<HTMLInputElement>();
			UriBuilder Target = new UriBuilder( document.Resolve( node.GetAttributeValue( "action", "" ) ) );
			Target.Query = string.Join( "&", Fields.Where( f => f.node.Attributes["name"] != null && f.submitted != null )
				.Select( f => Uri.EscapeDataString( f.node.Attributes["name"].Value ) + "=" + Uri.EscapeDataString( f.submitted ) ) );
			document.show( Target.Uri );
		}
	}

	/// <summary>
	/// A FRAME or IFRAME, and the browser inside it: its page is loaded from src once and kept.
	/// </summary>
	public class HTMLFrameBase : HTMLElement, IWebBrowser2
	{
		private HTMLDocument page;

		public object Document
		{
			get
			{
				if( page == null )
				{
					Show( document.Resolve( node.GetAttributeValue( "src", "" ) ) );
				}
				return page;
			}
		}

		private void Show( Uri Address )
		{
			page = document.window.Load( Address, Show );
		}
	}
}
