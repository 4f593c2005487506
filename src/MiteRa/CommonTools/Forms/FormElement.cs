/*
 * Abstract form field component; validators read its name and value, ask Valid (true unless
 * overridden) and call Clear.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Forms
{
    public abstract class FormElement : MonoBehaviour
    {
        [SerializeField]
        private string fieldName;

        public string FieldName { get { return this.fieldName; } }
        public virtual bool Valid { get { return true; } }
        public abstract string FieldValue { get; set; }

        public abstract void Clear ();
    }
}
