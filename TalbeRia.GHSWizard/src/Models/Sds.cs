/*
 * Bindable record of a revision number, a revision date, a creation date and a document string.
 * Each setter goes through SetProperty, which raises PropertyChanged only when the value actually
 * changes.
 */
using Prism.Mvvm;
using System;

namespace TalbeRia.GHSWizard.Models
{
	public class Sds : BindableBase
	{
		private float? _revisionNumber;
		private DateTime? _revisionDate;
		private DateTime? _creationDate;
		private string _document;

		public Sds(float? revisionNumber, DateTime? revisionDate, DateTime? creationDate, string document)
		{
			// The fields are set directly, so construction raises no change notifications.
			_revisionNumber = revisionNumber;
			_revisionDate = revisionDate;
			_creationDate = creationDate;
			_document = document;
		}

		public float? RevisionNumber
		{
			get => _revisionNumber;
			set => SetProperty(ref _revisionNumber, value);
		}

		public DateTime? RevisionDate
		{
			get => _revisionDate;
			set => SetProperty(ref _revisionDate, value);
		}

		public DateTime? CreationDate
		{
			get => _creationDate;
			set => SetProperty(ref _creationDate, value);
		}

		public string Document
		{
			get => _document;
			set => SetProperty(ref _document, value);
		}
    }
}
