/*
 * Sends one string record at a time to a text callback while a diagram prints, driven by messages
 * passed to HandleMessage. A page-count request is answered with the stored length task, and a
 * page change picks the record for that page. Print start and print completion create and drop a
 * shared forward enumerator. When a group page size is set, a page picks one record by position
 * within its group; otherwise the page number indexes the data directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Messaging;

namespace TalbeRia.Core.Diagrams.Data {
  public class PrintDataSourceHandler {
    private bool isNextRecord;
    private int nextRecordNo;
    private int nextRecordPageSize;
    private Action<string> _textUpdateAction;
    private IEnumerable<string> _data;
    private PrintableDataEnumerator _pageProvider;
    private Task<long> _dataLengthHandler;
    private IDictionary<Guid, Action<DiagramMessage>> _messageHandlers;

    /// <summary>
    /// Only the callback and the data are checked; a null length task is handed out unchanged to
    /// page-count requests.
    /// </summary>
    public PrintDataSourceHandler(Action<string> textUpdateAction, IEnumerable<string> data, Task<long> dataSourceLength, bool _isNextRecord = false, int _nextRecordIndex = 0,int  nextRecordPageSize = 0) {
      if(textUpdateAction == null) {
        throw new ArgumentNullException(nameof(textUpdateAction));
      }
      if(data == null) {
        throw new ArgumentNullException(nameof(data));
      }

      _textUpdateAction = textUpdateAction;
      _data = data;
      _dataLengthHandler = dataSourceLength;

      isNextRecord = _isNextRecord;
      nextRecordNo = _nextRecordIndex;
      this.nextRecordPageSize = nextRecordPageSize;

      // Each handler casts the message with "as", so a message of the wrong type reaches its
      // handler as null.
      _messageHandlers = new Dictionary<Guid, Action<DiagramMessage>>() {
        [DiagramMessage.GetPageCountMessageId] = a => HandleGetPageCountMessage(a as RequestMessage<Task<long>>),
        [DiagramMessage.PageChangedMessageId] = a => HandlePageChangedMessage(a as PayloadMessage<long>),
        [DiagramMessage.PrintStartedMessageId] = a => HandlePrintStarted(a),
        [DiagramMessage.PrintCompletedMessageId] = a => HandlePrintCompleted(a)
      };
    }

    public void UpdatePageCount(Task<long> handler) {
      _dataLengthHandler = handler;
    }

    /// <summary>
    /// Returns false for IDs with no handler, letting callers tell handled messages from the rest.
    /// </summary>
    public bool HandleMessage(DiagramMessage message) {
      Action<DiagramMessage> handler;
      if(_messageHandlers.TryGetValue(message.Id, out handler)) {
        handler(message);
        return true;
      }
      return false;
    }

    void HandleGetPageCountMessage(RequestMessage<Task<long>> message) {
      message.Respond(_dataLengthHandler);
    }

    void HandlePageChangedMessage(PayloadMessage<long> message) {
      // During printing the shared enumerator is reused, so successive pages continue forward;
      // outside printing a new enumerator serves only this page.
      PrintableDataEnumerator pageProvider = _pageProvider ?? new PrintableDataEnumerator(_data);
      if(nextRecordPageSize > 0) {
        // With page size 3 and record number 1, page 2 selects the element at position 2*3+1 = 7.
        int _index = (int)message.Data;
        UpdateText(pageProvider.GetNextRecord(nextRecordNo, nextRecordPageSize, _index));
      } else {
        UpdateText(pageProvider.GetNextRecord(message.Data));
      }
      pageProvider = null;
    }

    private void HandlePrintStarted(DiagramMessage message) {
      _pageProvider = new PrintableDataEnumerator(_data);
    }

    private void HandlePrintCompleted(DiagramMessage message) {
      _pageProvider = null;
    }

    private void UpdateText()
    {
      UpdateText(_data.FirstOrDefault() ?? String.Empty);
    }

    private void UpdateText(string value) {
      _textUpdateAction(value);
    }

    /// <summary>
    /// A size above zero switches page changes to group selection; zero or below restores direct
    /// indexing.
    /// </summary>
    public void SetNextRecordPageSize(int pageSize)
    {
      nextRecordPageSize = pageSize;
    }

    public void SetNextRecorNo(int nextRecordNo)
    {
      this.nextRecordNo = nextRecordNo;
    }

    private class PrintableDataEnumerator {
      private IEnumerable<string> _data;
      private IEnumerator<string> _enumerator;
      private long _index;
      private string _currentValue;

      public PrintableDataEnumerator(IEnumerable<string> data) {
        _enumerator = data.GetEnumerator();
        _data = data;
        _index = -1;
      }

      /// <summary>
      /// Moves only forward. From -1, a request for index 2 advances three times and returns the
      /// third record, while an index at or below the current one returns the current record again.
      /// </summary>
      public string GetNextRecord(long index) {
        while(_index < index) {
          if(!_enumerator.MoveNext()) {
            break;
          }
          _index++;
        }

        _currentValue = _enumerator.Current;
        return _currentValue;
      }

      public string GetNextRecord(int nextRecordNo, int nextRecordPageSize, int pageLevelNo)
      {
        IEnumerable<string> indexValues = _data.AsEnumerable();
        indexValues = indexValues.Skip(pageLevelNo * nextRecordPageSize).Take(nextRecordPageSize);
        // A page beyond the data, or a record past the end of a short last group, gives an
        // empty string.
        if (indexValues.Count() == 0)
        {
          return string.Empty;
        }
        else
        {
          return indexValues.ElementAtOrDefault(nextRecordNo) ?? string.Empty;
        }
      }
    }
  }


}
