/*
 * Immutable record of an installed product: its name, the version currently installed, and whether
 * updating it needs a restart.
 */
using System;

namespace TalbeRia.Infrastructure.Updates
{
    public class Product
    {
        private string _name;
        private Version _version;
        private bool _requiresRestart;

        /// <summary>
        /// RequiresRestart stays false with this constructor, and the three-argument overload
        /// chains here before setting it.
        /// </summary>
        public Product(string name, Version version)
        {
            this.Name = name;
            this.InstalledVersion = version;
        }

        public Product(string name, Version version, bool requiresRestart)
            : this (name, version)
        {
            this.RequiresRestart = requiresRestart;
        }

        public string Name
        {
            get { return this._name; }
            private set { this._name = value; }
        }

        public Version InstalledVersion
        {
            get { return this._version; }
            private set { this._version = value; }
        }

        public bool RequiresRestart
        {
            get { return this._requiresRestart; }
            private set { this._requiresRestart = value; }
        }
    }
}
