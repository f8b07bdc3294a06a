// Stand-in for the WinRT toast notification types (Windows.UI.Notifications and the XML DOM of
// Windows.Data.Xml.Dom), written from this project's callers. The toast templates are plain
// XML documents that can be filled in; there is no Windows notification host, so a notifier
// shows nothing and reports each toast as failed, which lets the caller finish its request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        XmlNamedNodeMap Attributes { get; }

        IXmlNode AppendChild(IXmlNode newChild);
    }

    /// <summary>
    /// A node of a document, over the framework's XML node.
    /// </summary>
    public abstract class XmlNodeBase : IXmlNode
    {
        internal XmlNodeBase(System.Xml.XmlNode node)
        {
            Node = node;
        }

        internal System.Xml.XmlNode Node { get; }

        public XmlNamedNodeMap Attributes => new XmlNamedNodeMap((System.Xml.XmlElement)Node);

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(((XmlNodeBase)newChild).Node);
            return newChild;
        }
    }

    public sealed class XmlElement : XmlNodeBase
    {
        internal XmlElement(System.Xml.XmlElement element) : base(element)
        {
        }
    }

    public sealed class XmlText : XmlNodeBase
    {
        internal XmlText(System.Xml.XmlText text) : base(text)
        {
        }
    }

    public sealed class XmlAttribute : XmlNodeBase
    {
        internal XmlAttribute(System.Xml.XmlAttribute attribute) : base(attribute)
        {
        }

        public string Value
        {
            get => Node.Value;
            set => Node.Value = value;
        }
    }

    public sealed class XmlNamedNodeMap
    {
        private readonly System.Xml.XmlElement element;

        internal XmlNamedNodeMap(System.Xml.XmlElement element)
        {
            this.element = element;
        }

        public IXmlNode SetNamedItem(IXmlNode node)
        {
            element.Attributes.SetNamedItem(((XmlNodeBase)node).Node);
            return node;
        }
    }

    public sealed class XmlNodeList : IReadOnlyList<IXmlNode>
    {
        private readonly List<IXmlNode> nodes;

        internal XmlNodeList(IEnumerable<IXmlNode> nodes)
        {
            this.nodes = nodes.ToList();
        }

        public int Count => nodes.Count;

        public IXmlNode this[int index] => nodes[index];

        public IEnumerator<IXmlNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        /// <summary>
        /// LoadXml is internal in this stub, so callers can only fill in the template XML; in
        /// WinRT, XmlDocument.LoadXml is public.
        /// </summary>
        internal void LoadXml(string xml)
        {
            document.LoadXml(xml);
        }

        /// <summary>
        /// The elements of that name, matched case-sensitively as XML names are.
        /// </summary>
        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(document.GetElementsByTagName(tagName).Cast<System.Xml.XmlElement>().Select(e => new XmlElement(e)));
        }

        public XmlText CreateTextNode(string data)
        {
            return new XmlText(document.CreateTextNode(data));
        }

        public XmlAttribute CreateAttribute(string name)
        {
            return new XmlAttribute(document.CreateAttribute(name));
        }
    }
}

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastText02
    }

    public sealed class ToastActivatedEventArgs
    {
        public string Arguments { get; }
    }

    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; internal set; }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        /// <summary>
        /// Activated and Dismissed are never raised in this stub because no toast is shown; WinRT
        /// raises them when the user clicks or dismisses the toast.
        /// </summary>
        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        public XmlDocument Content { get; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public string Tag { get; set; }

        internal void RaiseFailed(Exception error)
        {
            Failed?.Invoke(this, new ToastFailedEventArgs { ErrorCode = error });
        }
    }

    public sealed class ToastNotifier
    {
        internal ToastNotifier()
        {
        }

        /// <summary>
        /// There is no notification host to show the toast: it fails at once.
        /// </summary>
        public void Show(ToastNotification notification)
        {
            notification.RaiseFailed(new PlatformNotSupportedException("There is no Windows notification host."));
        }
    }

    public static class ToastNotificationManager
    {
        /// <summary>
        /// The ToastText02 template: a title line and a wrapped body line.
        /// </summary>
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            var document = new XmlDocument();
            // The type argument is not read: this stub's ToastTemplateType has one member, while
            // WinRT's has several templates, and GetTemplateContent gives the XML of the one asked
            // for.
            document.LoadXml("<toast><visual><binding template=\"ToastText02\"><text id=\"1\"></text><text id=\"2\"></text></binding></visual></toast>");
            return document;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            if (string.IsNullOrEmpty(applicationId))
            {
                throw new ArgumentException("An application ID is needed to show toasts.", nameof(applicationId));
            }

            return new ToastNotifier();
        }
    }
}
