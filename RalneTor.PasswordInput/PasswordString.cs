using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace RalneTor.PasswordInput
{
    public class PasswordString
    {
        private string _password;
        private string _key;
        
        public PasswordString(string password)
        {
            _password = password;
            _key = "DEFAULTKEY";
        }
        /// <summary>
        /// Runs after the chained constructor, so the given key replaces the default.
        /// </summary>
        public PasswordString(string password, string key): this(password)
        {
            _key = key;
        }


        // Define a new class that inherits from the UITypeEditor class.
        public class PasswordEditor : System.Drawing.Design.UITypeEditor
        {
            /// <summary>
            /// A modal style makes the property grid show an ellipsis button, which calls
            /// EditValue.
            /// </summary>
            public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // Set the editor style, which in this case is modal.
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Check to see if the provider is not null.
                if (provider != null)
                {
                    // Create a new custom form.
                    PasswordInput input = new PasswordInput();

                    // Display the from and check to see if the user clicks the "OK" button. 
                    if (input.ShowDialog() == DialogResult.OK)
                    {
                        // Set the value of the object to be the text entered in the
                        // textbox.
                        if (value != null)
                            ((PasswordString)value).Password = input.textBox1.Text;
                        // The returned object is a new instance holding the typed text with the
                        // value's key, or the default key where there was no value.
                        PasswordString s = value == null ? new PasswordString(input.textBox1.Text) : new PasswordString(input.textBox1.Text, ((PasswordString)value)._key);
                        input.Dispose();
                        return s;
                    }
                    input.Dispose();
                }

                // When there is no provider or the dialog is not confirmed, the base editor hands
                // back the incoming value unchanged.
                return base.EditValue(context, provider, value);
            }
        }

        public virtual string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        public string GetDisplayPassword()
        {
            string displayPassword = _password;
            foreach (char c in _password)
            {
                // Every character of the password is replaced by an asterisk, so the masked text
                // keeps the original length; "abc" becomes "***", and an empty password gives an
                // empty string.
                displayPassword = displayPassword.Replace(c, '*');
            }
            return displayPassword;
        }

        /// <summary>
        /// Returning the masked text keeps the plain password out of anywhere the object is
        /// displayed.
        /// </summary>
        public override string ToString()
        {
            return GetDisplayPassword();
        }
    }
}
