/*
 * Holds email sending settings and raises PropertyChanged for bindings. Each setter returns early
 * on an equal value; otherwise SetField stores the value and raises the event under the caller's
 * property name, and the setter raises it again. EmailOwnServer and EmailSharedServer share one
 * flag as opposites, so changing either notifies both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace FarmManager.Standard.Configuration.Entities
{
    public class Setting : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so a new Setting reports its own server and EmailSharedServer as false.
        /// </summary>
        private bool ownEmailServer = true;
        private string emailSenderAddress;
        private string emailReplyTo;
        private string emailServer;
        private int emailPort;
        private bool emailSsl;

        public bool EmailOwnServer
        {
            get { return ownEmailServer; }
            set
            {
                // A real change raises four events in order: EmailOwnServer from SetField, then
                // EmailSharedServer, EmailOwnServer and EmailSharedServer again.
                if (value == ownEmailServer)
                    return;

                //only notify changes to shared server if value changes...
                if (SetField(ref ownEmailServer, value))
                    OnPropertyChanged(nameof(EmailSharedServer));

                //email own server always notifies change...
                OnPropertyChanged(nameof(EmailOwnServer));
                OnPropertyChanged(nameof(EmailSharedServer));
            }
        }

        public bool EmailSharedServer
        {
            get { return !EmailOwnServer; }
            // Has no field of its own; setting true stores false in ownEmailServer, and all events
            // come from EmailOwnServer.
            set { EmailOwnServer = !value; }
        }

        public string EmailSenderAddress
        {
            get { return emailSenderAddress; }
            set
            {
                if (value == emailSenderAddress)
                    return;

                SetField(ref emailSenderAddress, value);
                // SetField already raised EmailSenderAddress, so each change notifies twice; the
                // other string, int and bool setters follow the same pattern.
                OnPropertyChanged(nameof(EmailSenderAddress));
            }
        }

        public string EmailReplyTo
        {
            get { return emailReplyTo; }
            set
            {
                if (value == emailReplyTo)
                    return;

                SetField(ref emailReplyTo, value);
                OnPropertyChanged(nameof(EmailReplyTo));
            }
        }

        public string EmailServer
        {
            get { return emailServer; }
            set
            {
                if (value == emailServer)
                    return;
                
                SetField(ref emailServer, value);
                OnPropertyChanged(nameof(EmailServer));
            }
        }

        public int EmailPort
        {
            get { return emailPort; }
            set
            {
                // No range check is made; an unset port stays 0.
                if (value == emailPort)
                    return;
                
                SetField(ref emailPort, value);
                OnPropertyChanged(nameof(EmailPort));
            }
        }

        public bool EmailSsl
        {
            get { return emailSsl; }
            set
            {
                if (value == emailSsl)
                    return;
                
                SetField(ref emailSsl, value);
                OnPropertyChanged(nameof(EmailSsl));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this,
                                    new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            // Uses the type's default equality, so strings compare by value and two nulls count as
            // equal.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;

            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
