/*
 * Newsletter sign-up form that posts all field values, plus a language code, as form data to the
 * endpoint. Error responses with a JSON body are turned into a message: either a localized text
 * for an existing member or the body's title and detail.
 */
using MiteRa.CommonTools.Forms;
using MiteRa.CommonTools.Localization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace MiteRa.CommonTools.MailChimp
{
    [AddComponentMenu("MiteRa/Common Tools/Mail Chimp/Register Form")]
    public class RegisterForm : FormValidator
    {
        public override void Submit ()
        {
            var data = GetFormData();

            var language = MapToMailChimpLanguage(L10n.Language);

            // "es" becomes "es_ES". The "default" language is replaced by the configured default
            // language.
            data["language"] = language == "default" ? L10n.DefaultLanguage : language;

            #region build request

            var request = new WWWForm ();
            foreach (var entry in data)
            {
                request.AddField (entry.Key, entry.Value);
            }

            var headers = new Dictionary<string, string> ();
            // The form's content headers are copied into the string dictionary that the WWW
            // request takes.
            foreach (DictionaryEntry header in request.headers)
            {
                headers [header.Key.ToString ()] = header.Value.ToString ();
            }

            #endregion

            this.StartCoroutine (this.ExecuteRequest (this.Endpoint, request.data, headers));

            // Called after the coroutine starts, so formSubmitted follows the request.
            base.Submit();
        }

        protected override void HandleResponse (string responseText, string responseError, Dictionary<string, string> responseHeaders)
        {
            if (responseError != null)
            {
                // An error with a body is parsed as JSON. An error with an empty body, or a body
                // that does not parse, reports the raw error text.
                if (responseText != string.Empty)
                {
                    var response = JSONObject.Parse (responseText);
                    if (response == null)
                    {
                        this.formError.Invoke (responseError);
                    }
                    else if (response ["title"].Str == "Member Exists")
                    {
                        this.formError.Invoke (L10n.GetText ("txt-newsletter-member_exists"));
                    }
                    else
                    {
                        // Shows the body's title and detail on two lines.
                        this.formError.Invoke (string.Format ("{0}\n{1}", response ["title"], response ["detail"]));
                    }
                    
                }
                else
                {
                    this.formError.Invoke (responseError);
                }
            }
            else
            {
                this.formSuccess.Invoke ();
            }
        }

        private static string MapToMailChimpLanguage(string language)
        {
            return language == "es" ? "es_ES" : language;
        }
    }
}
