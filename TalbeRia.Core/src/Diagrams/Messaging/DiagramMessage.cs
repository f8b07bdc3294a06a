/*
 * Diagram messages are identified by a Guid, carry a text content and have a settable Handled
 * flag. PayloadMessage adds a data value that is fixed when the message is constructed.
 * RequestMessage collects answers from each receiver that calls Respond and exposes them read-only
 * through Responses. Senders and receivers can compare Id against the static Guids declared on
 * DiagramMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalbeRia.Core.Diagrams.Messaging
{
    public class DiagramMessage
    {
        public static readonly Guid GetPageCountMessageId = new Guid("BF15829E-885A-46B7-A889-E3DDF9E12FDF");

        public static readonly Guid PageChangedMessageId = new Guid("c75ad77f-f324-4b60-83c5-5b14ab95c47f");

        public static readonly Guid PrintStartedMessageId = new Guid("bbe66849-3b54-4486-a3a0-18eab5cfb2a0");

        public static readonly Guid PrintCompletedMessageId = new Guid("628d5dbd-041b-4467-b887-c63637f77bf6");

        public static readonly Guid PreparingForPrintMessageId = new Guid("E6BC41CC-D763-43C7-8B67-C67363C5D710");

        public static readonly Guid StateResoredMessageId = new Guid("3A10AE14-F47F-46D7-8F3A-F0C73F8A8B6F");

        public static readonly Guid DataSourcesChangedId = new Guid("AC95B0FB-F725-4B5F-AB49-9DDD2492A7B9");

        private Guid _id;
        private bool _handled;
        private string _content;

        public DiagramMessage(Guid id, string content)
        {
            _id = id;
            _content = content;
        }

        public Guid Id
        {
            get { return _id; }
        }

        public string Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Handled is the only settable state on a base message, and nothing here resets it, so
        /// once a receiver sets it the flag stays set.
        /// </summary>
        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }
    }

    public class PayloadMessage<T> : DiagramMessage
    {
        private T _data;

        public PayloadMessage(Guid id, string content, T data)
        : base(id, content)
        {
            _data = data;
        }

        public T Data
        {
            get { return _data; }
        }
    }
    public class RequestMessage<T> : DiagramMessage
    {
        private Collection<T> _responses;
        public RequestMessage(Guid id, string content)
            :base(id, content)
        {
            _responses = new System.Collections.ObjectModel.Collection<T>();
        }

        /// <summary>
        /// Returns the live backing collection as a read-only view, so responses added later
        /// through Respond also show up in a reference obtained earlier. Responses keep the order
        /// in which they were added, and duplicates are kept.
        /// </summary>
        public IReadOnlyCollection<T> Responses
        {
            get { return _responses; }
        }

        public void Respond(T response)
        {
            _responses.Add(response);
        }
    }
}
