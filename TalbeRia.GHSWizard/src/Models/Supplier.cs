/*
 * Supplier contact details as a bindable model: setters raise change notifications through
 * BindableBase, and validation errors are reported through INotifyDataErrorInfo. Only a change to
 * Name triggers validation. Validate stores or clears errors in an ErrorsContainer, which calls
 * back into OnErrorsChanged to raise ErrorsChanged. The id is fixed at construction; CreateNew
 * marks an unsaved supplier with -1, and Copy builds a separate instance that has the same
 * details.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace TalbeRia.GHSWizard.Models
{
    public class Supplier : BindableBase, INotifyDataErrorInfo
    {
        private int id;
        private string name;
        private string address;
        private string telephone;
        private string emergencyContact;
        private string emergencyTelephone;

        /// <summary>
        /// Both public creation paths run this, so the errors container exists before any setter or
        /// Validate call uses it.
        /// </summary>
        private Supplier()
        {
            this.errors = new ErrorsContainer<ValidationResult>(this.OnErrorsChanged);
        }

        public Supplier(int id, string name, string address, string telephone, string emergencyContact, string emergencyTelephone) : this()
        {
            this.id = id;
            this.name = name;
            this.address = address;
            this.telephone = telephone;
            this.emergencyContact = emergencyContact;
            this.emergencyTelephone = emergencyTelephone;
        }

        public int Id
            => this.id;

        public bool IsNew
            => this.id == -1;

        /// <summary>
        /// This is a default supplier from which all supply templates originate.
        /// </summary>
        public bool IsStock
            => this.id < 10000;

        public bool HasErrors 
            => this.errors.HasErrors;

        public string Name
        {
            get => this.name;
            set
            {
                // SetProperty returns false when the value is equal, so Validate runs only on a
                // real change.
                if (this.SetProperty(ref this.name, value))
                    this.Validate();
            }
        }

        public string Address
        {
            get => this.address;
            set => this.SetProperty(ref this.address, value);
        }

        public string Telephone
        {
            get => this.telephone;
            set => this.SetProperty(ref this.telephone, value);
        }

        public string EmergencyContact
        {
            get => this.emergencyContact;
            set => this.SetProperty(ref this.emergencyContact, value);
        }

        public string EmergencyTelephone
        {
            get => this.emergencyTelephone;
            set => this.SetProperty(ref this.emergencyTelephone, value);
        }

        /// <summary>
        /// Creates a supplier object based on this supplier.
        /// </summary>
        public Supplier Copy()
            => this.Copy(this.id);

        /// <summary>
        /// The copy starts with an empty errors container; validation state is not carried over.
        /// </summary>
        public Supplier Copy(int newId)
            => new Supplier(newId, this.name, this.address, this.telephone, this.emergencyContact, this.emergencyTelephone);

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        private readonly ErrorsContainer<ValidationResult> errors;

        public System.Collections.IEnumerable GetErrors(string propertyName)
            => this.errors.GetErrors(propertyName);

        /// <summary>
        /// The other fields stay null and Validate has not run, so HasErrors stays false until Name
        /// changes or Validate is called.
        /// </summary>
        public static Supplier CreateNew()
            => new Supplier { id = -1 };

        /// <summary>
        /// With an empty name, one result is stored under "Name", HasErrors becomes true and
        /// ErrorsChanged fires; a non-empty name clears that entry.
        /// </summary>
        public void Validate()
        {
            var results = new List<ValidationResult>();

            if (string.IsNullOrEmpty(this.name))
                results.Add(new ValidationResult(false, "Supplier name must be defined"));

            if (results.Count > 0)
                this.errors.SetErrors(() => this.Name, results);
            else
                this.errors.ClearErrors(() => this.Name);
        }

        private void OnErrorsChanged(string propertyName)
            => this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }
}
