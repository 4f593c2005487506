using Boomlagoon.JSON;
using MiteRa.CommonTools.Localization;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace MiteRa.CommonTools.Messaging
{
	/// <summary>
	/// Registers a device token and the current language with a server by posting them encrypted,
	/// and stops once the server confirms. Awake keeps the object across scenes and polls
	/// SendToken. Each poll skips while Token is null or a post is pending, and quits early if
	/// PlayerPrefs already hold this token and language. A success reply saves both values and
	/// destroys the object; any other reply lets a later poll retry.
	/// </summary>
	public abstract class AbstractNotificationsManager : MonoBehaviour {
		private const string PLAYER_PREFS_KEY = "registeredForAPNS";
		private const string PLAYER_PREFS_LANG_KEY = "registeredForAPNSLanguage";
		
		public BuildStatusStrategy buildStatusStrategy;
		public string deviceRegistrationURL;
		public string encryptionKey;
		public string deviceRegistrationURL_Debug;
		public string encryptionKey_Debug;
		private bool tokenSent = false;
		private byte[] sendingToken;
		
		static System.Text.ASCIIEncoding asciiEncoder = new System.Text.ASCIIEncoding();
		
		protected abstract byte[] Token { get; }
		
		protected virtual void Awake() {
			DontDestroyOnLoad(gameObject);
			// The first poll runs after one second, then every five seconds, until Kill cancels
			// it.
			this.InvokeRepeating("SendToken", 1, 5);
		}
		
		protected virtual bool NeedsToResendToken(byte[] token) {
			// A new token or a changed language both force a send; the token is compared as its
			// hex string.
			return !PlayerPrefs.HasKey(PLAYER_PREFS_KEY) || StringTools.ToHex(token) != PlayerPrefs.GetString(PLAYER_PREFS_KEY) || !PlayerPrefs.HasKey(PLAYER_PREFS_LANG_KEY) || Language != PlayerPrefs.GetString(PLAYER_PREFS_LANG_KEY);
		}

		protected string EncryptionKey {
			get {
                // Debug values apply when forced, or when auto-detecting in a debug build; every
                // other case uses the release values.
                if ((Debug.isDebugBuild && buildStatusStrategy == BuildStatusStrategy.AutoDetect) || buildStatusStrategy == BuildStatusStrategy.ForceDebug)
                    return encryptionKey_Debug;
                else
					return encryptionKey;
			}
		}
		
		protected string DeviceRegistrationURL {
			get {
                if ((Debug.isDebugBuild && buildStatusStrategy == BuildStatusStrategy.AutoDetect) || buildStatusStrategy == BuildStatusStrategy.ForceDebug)
                    return deviceRegistrationURL_Debug;
                else
					return deviceRegistrationURL;
			}
		}

		protected string Language { get {
			string lang = L10n.Language;
			// "default" is replaced here so that a concrete language is sent and saved.
			if (lang == "default")
				lang = L10n.DefaultLanguage;
			return lang;
		} }

		protected void Kill() {
			this.CancelInvoke();
			Destroy(this.gameObject);
		}
		
		private void SendToken() {
			if (!this.tokenSent && this.sendingToken == null) {
				byte[] token = this.Token;

				if (token != null) {
					if (!NeedsToResendToken(token)) {
						Kill();
						return;
					}
					
					this.sendingToken = token;
					RijndaelManaged rm = new RijndaelManaged();
					rm.Mode = CipherMode.CBC;
					rm.KeySize = 256;
					rm.BlockSize = 256;
					rm.GenerateIV();
					
					// The key is the string's raw ASCII bytes, so its character count sets the key
					// length.
					byte[] key = asciiEncoder.GetBytes(this.EncryptionKey);
					byte[] iv = rm.IV;
					
					ICryptoTransform encryptor = rm.CreateEncryptor(key, iv);
					MemoryStream ms = new MemoryStream();
					CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
					
					JSONObject json = new JSONObject();
					json.Add("token", Convert.ToBase64String(token));
					json.Add("language", this.Language);

					byte[] jsonBytes = asciiEncoder.GetBytes(json.ToString());
					cs.Write(jsonBytes, 0, jsonBytes.Length);
					// With the default PKCS7 padding and 32-byte blocks, a 50-byte JSON encrypts
					// to 64 bytes, so the unpadded length is sent as well.
					cs.FlushFinalBlock();
					byte[] encrypted = ms.ToArray();
					
					this.StartCoroutine(this.SendToken(encrypted, iv, jsonBytes.Length));
				}
			}
		}
		
		private System.Collections.IEnumerator SendToken(byte[] encrypted, byte[] iv, int originalByteLength) {
			WWWForm form = new WWWForm();
			form.AddField("encrypted", Convert.ToBase64String(encrypted));
			form.AddField("iv", Convert.ToBase64String(iv));
			form.AddField("original_length", originalByteLength);
			
			WWW w = new WWW(this.DeviceRegistrationURL, form);
			yield return w;
			
			JSONObject json = JSONObject.Parse(w.text);
			w.Dispose();
			if (json != null && json.GetBoolean("success")) {
				this.tokenSent = true;
            	PlayerPrefs.SetString(PLAYER_PREFS_KEY, StringTools.ToHex(this.sendingToken));
            	PlayerPrefs.SetString(PLAYER_PREFS_LANG_KEY, this.Language);
            	PlayerPrefs.Save();
				Kill();
			}
			// This is cleared after every reply, so a failed one is retried by the next poll.
			this.sendingToken = null;
		}
	}
}
