/*
 * Form element wrapping a Unity InputField: a required field must be non-empty, and non-empty
 * email fields must pass StringTools.IsValidEmail.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiteRa.CommonTools.Forms
{
    [RequireComponent (typeof (InputField))]
    [AddComponentMenu("MiteRa/Common Tools/Forms/Input Field Form Element")]
    public class InputFieldFormElement : FormElement
    {
        public bool required = true;

        public override bool Valid
        {
            get
            {
                var field = this.GetComponent<InputField> ();

                var valid = base.Valid;
                if (valid)
                {
                    // An empty, non-required field is valid, even with the email content type.
                    if (this.required && field.text.Length == 0)
                    {
                        valid = false;
                    }
                    else if (field.contentType == InputField.ContentType.EmailAddress && field.text.Length > 0)
                    {
                        valid = StringTools.IsValidEmail (field.text);
                    }
                }

                return valid;
            }
        }

        public override string FieldValue
        {
            // Reading trims surrounding whitespace, but writing stores the value as given.
            get { return this.GetComponent<InputField> ().text.Trim (); }
            set { this.GetComponent<InputField> ().text = value; }
        }

        public override void Clear ()
        {
            this.FieldValue = string.Empty;
        }
    }
}
