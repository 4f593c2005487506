/*
 * Base form component holding a list of FormElements and a target endpoint. It raises UnityEvents
 * on reset, on validation and on submit, and on server error or success. Subclasses build a
 * request in Submit and run ExecuteRequest as a coroutine; when the download finishes, their
 * HandleResponse receives the result. The www field marks the single request whose response is
 * still wanted.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace MiteRa.CommonTools.Forms
{
    [AddComponentMenu("MiteRa/Common Tools/Forms/Form Validator")]
    public abstract class FormValidator : MonoBehaviour
    {
        [SerializeField]
        private FormElement[] elements;

        [SerializeField, Header("Endpoint")]
        private string endpoint;

        [Header ("Events")]
        public UnityEvent formReset;
        public BoolEvent formValidated;
        public UnityEvent formSubmitted;
        public StringEvent formError;
        public UnityEvent formSuccess;

        /// <summary>
        /// The request whose response will be handled. Replacing or clearing it stops the older
        /// coroutine from handling its result.
        /// </summary>
        private WWW www = null;

        #region properties

        protected string Endpoint { get { return this.endpoint; } }

        #endregion

        #region life cycle

        protected virtual void Start ()
        {
            // Clears every element on start, so the first formValidated event reports the empty
            // form.
            this.Reset ();
        }

        #endregion

        #region parsing

        protected abstract void HandleResponse (string responseText, string responseError, Dictionary<string, string> responseHeaders);

        #endregion

        #region validation

        public void Reset ()
        {
            foreach (var element in this.elements)
            {
                element.Clear ();
            }

            if (this.formReset != null)
            {
                this.formReset.Invoke ();
            }

            // Runs last, so listeners see the validity of the cleared fields.
            this.Validate ();
        }

        public void Validate ()
        {
            var valid = true;

            if (this.elements != null)
            {
                foreach (var element in this.elements)
                {
                    // Stops at the first invalid element. A null element list counts as valid.
                    valid = valid && element.Valid;
                    if (! valid)
                    {
                        break;
                    }
                }
            }

            if (this.formValidated != null)
            {
                this.formValidated.Invoke (valid);
            }
        }

        protected Dictionary<string, string> GetFormData ()
        {
            var data = new Dictionary<string, string> (this.elements.Length);
            foreach (var element in this.elements)
            {
                // When two elements share a field name, the later one's value wins.
                data [element.FieldName] = element.FieldValue;
            }
            return data;
        }

        #endregion

        #region virtual submit

        public virtual void Submit ()
        {
            // Subclasses start their request before calling this, so formSubmitted fires once the
            // request exists.
            this.formSubmitted.Invoke ();
        }

        #endregion

        #region request execution

        // Receives data as a byte array and creates a post request to process it
        protected IEnumerator ExecuteRequest (string url, byte[] bytes, Dictionary<string, string> headers)
        {
            var request = new WWW (url, bytes, headers);
            this.www = request;

            // Suspends the coroutine until the download completes.
            yield return request;

            // A request replaced by a newer one or aborted is not handled.
            if (this.www == request)
            {
                this.HandleResponse (request.text, request.error, request.responseHeaders);

                this.www = null;
            }
            // Disposed whether or not the response was handled.
            request.Dispose ();
        }

        public void AbortRequest ()
        {
            // Clearing www makes the pending coroutine skip HandleResponse.
            if (this.www != null)
            {
                this.www.Dispose ();
                this.www = null;
            }
        }
        #endregion
    }
}
