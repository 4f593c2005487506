using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Tracking;
#if UNITY_5
using UnityEngine.UI;
#endif
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;
using System;

namespace MiteRa.CommonTools.Dialogs
{
	public class DialogController : Activable
	{
		public DialogDatabase dialogDatabase;
		public CharacterDatabase characterDatabase;
		public string dialogKey;

		private Dialog dialog;

		private TextMesh dialogText;
		private Camera dialogTextCamera;
		private GUITexture dialogBand;
		private GUITexture dialogNext;
		private GUITexture leftGUITexture;
		private GUITexture rightGUITexture;
		private GUITexture backgroundGUITexture;
		private Character defaultDialogCharacter;
		private Character lastOpposingCharacter;
		private Dictionary<string, Texture> characterTextures;
		private int currentSentenceIndex = -1;
		private static Rect characterSize = new Rect(0, 0, 384, 640);
		private static float textMargin = 20f;
		private static int layerIndex = -1;

		public float sideMargin = 30f;
		public int maxStringLength = 52;

		protected virtual void Awake()
		{
			this.characterTextures = new Dictionary<string, Texture>();
			if (layerIndex < 0)
			{
				layerIndex = LayerMask.NameToLayer("Dialogs");
			}
			this.dialog = dialogDatabase.GetDialog(this.DialogKey);
			this.defaultDialogCharacter = characterDatabase.GetCharacter(this.dialog.defaultCharacter);
		}

		protected virtual void Start()
		{
			AbstractButton.activeButtonLayers = (1 << layerIndex);
			GoogleAnalytics.SendEvent("ui_event", "dialog_started", this.dialog.key);
			this.DisplayNextSentence(true);
		}

		protected virtual string DialogKey
		{
			get
			{
				return this.dialogKey;
			}
		}

		public override void SetActive(bool active)
		{
			if (active)
			{
				enabled = true;
			}
		}

		void OnDestroy()
		{
			if (this.dialogText != null)
			{
				Destroy(this.dialogText.gameObject);
			}
			if (this.dialogTextCamera != null)
			{
				Destroy(this.dialogTextCamera.gameObject);
			}
			if (this.dialogBand != null)
			{
				Destroy(this.dialogBand.gameObject);
			}
			if (this.dialogNext != null)
			{
				Destroy(this.dialogNext.gameObject);
			}
			if (this.leftGUITexture != null)
			{
				Destroy(this.leftGUITexture.gameObject);
			}
			if (this.rightGUITexture != null)
			{
				Destroy(this.rightGUITexture.gameObject);
			}
			if (this.backgroundGUITexture != null)
			{
				Destroy(this.backgroundGUITexture.texture);
			}
		}

		public void ExitsSentenceAndGoNext(bool animated)
		{
			string currentSentCharacter = this.dialog.GetSentenceCharacter(this.currentSentenceIndex);
			bool changeCharacter = true;
			if (this.currentSentenceIndex < this.dialog.Count - 1)
			{
				changeCharacter = currentSentCharacter != this.dialog.GetSentenceCharacter(this.currentSentenceIndex + 1);
			}
			if (animated )
			{
				TweenParms tp;
				bool hide = (currentSentCharacter == defaultDialogCharacter.name);
				if (this.currentSentenceIndex == this.dialog.Count - 1)
				{
					tp = new TweenParms();
					tp.Prop("color", Color.clear);
					tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
					HOTween.To(this.backgroundGUITexture, 0.5f, tp);
					tp = new TweenParms();
					tp.Prop("offsetFromAnchor", new Vector2(hide ? -this.dialogBand.pixelInset.width : this.dialogBand.pixelInset.width, -100f));
					tp.Ease(EaseType.EaseInSine);
					tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
					HOTween.To(this.dialogBand.GetComponent<AutoAnchor>(), 0.5f, tp);
				}
				if (changeCharacter)
				{
					tp = new TweenParms();
					float targetOffset;
					if (hide)
					{
						targetOffset = this.leftGUITexture.pixelInset.width;
					}
					else
					{
						targetOffset = -this.rightGUITexture.pixelInset.width;
					}
					tp.Prop("offsetFromAnchor", new Vector2(targetOffset, 0));
					tp.Ease(EaseType.EaseInSine);
					tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
					AutoAnchor aa = hide ? this.leftGUITexture.GetComponent<AutoAnchor>() : this.rightGUITexture.GetComponent<AutoAnchor>();
					HOTween.To(aa, 0.5f, tp);
					tp = new TweenParms();
					tp.Prop("color", new Color(0.5f, 0.5f, 0.5f, 0f));
					tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
					HOTween.To(this.dialogNext, 0.5f, tp);
				}

				tp = new TweenParms();
				tp.Prop("color", new Color(1f, 1f, 1f, 0f));
				tp.OnComplete(delegate(TweenEvent p_callbackData)
				{
					this.DisplayNextSentence((bool)p_callbackData.parms[0], (bool)p_callbackData.parms[1]);
				}, animated, changeCharacter);
				tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
				HOTween.To(this.dialogText, ((changeCharacter) ? 0.5f : 0.25f), tp);
			}
			else
			{
				this.DisplayNextSentence(animated, changeCharacter);
			}
		}

		protected virtual void OnLastSentence()
		{
			// Intentionally blank
		}

		public void DisplayNextSentence(bool animated = true, bool changeCharacter = true)
		{
			this.currentSentenceIndex++;

			if (this.currentSentenceIndex >= this.dialog.Count)
			{
				GoogleAnalytics.SendEvent("ui_event", "dialog_completed", this.dialog.key);
				OnLastSentence();
				AbstractButton.activeButtonLayers = -1;
				BasicActivator activator = GetComponent<BasicActivator>();
				if (activator != null)
				{
					activator.Active = true;
				}
				Destroy(this.gameObject);
			}
			else
			{
				GoogleAnalytics.SendEventWithNumericValue("ui_event", "dialog_progressed", this.dialog.key, this.currentSentenceIndex);
				if (this.backgroundGUITexture == null)
				{
					this.backgroundGUITexture = this.CreateGUITexture(new Vector3(0, 0, 998), true);
					AutoAnchor aa = this.backgroundGUITexture.GetComponent<AutoAnchor>();
					aa.offsetFromAnchor = Vector2.zero;
					aa.is2D = false;
					Texture2D texture = new Texture2D(1, 1);
					texture.SetPixel(0, 0, Color.white);
					texture.Apply();
					this.backgroundGUITexture.texture = texture;
					this.backgroundGUITexture.color = new Color(0, 0, 0, 0.375f);
					this.backgroundGUITexture.pixelInset = this.PixelInsetFromCamera();
					this.backgroundGUITexture.gameObject.AddComponent<ScreenResolutionAdapter>();
				}
				if (this.dialogText == null)
				{
					GameObject dialogTextCameraGO = new GameObject();
					this.dialogTextCamera = dialogTextCameraGO.AddComponent<Camera>();
					this.dialogTextCamera.CopyFrom(Camera.main);
					this.dialogTextCamera.clearFlags = CameraClearFlags.Nothing;
					dialogTextCameraGO.transform.position = new Vector3(0, 10000, -10f);
					dialogTextCameraGO.transform.parent = this.gameObject.transform;
					GameObject gameObject = new GameObject();
					gameObject.transform.position = new Vector3(0f, 10000f, 0f);
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.parent = this.gameObject.transform;
					this.dialogText = gameObject.AddComponent<TextMesh>();
					this.dialogText.richText = true;
					this.dialogText.color = Color.black;
					this.dialogText.fontSize = 30;
					this.dialogText.characterSize = 7.68f;
					this.dialogText.font = Resources.Load<Font>("Arial");
					this.dialogText.GetComponent<Renderer>().materials = new Material[] { this.dialogText.font.material };
					AutoAnchor aa = gameObject.AddComponent<AutoAnchor>();
					aa.anchor = TextAnchor.LowerLeft;
					aa.referenceCamera = this.dialogTextCamera;
				}
				string text = StringTools.ConvertHTMLToUnityFormat(this.dialog.GetSentenceText(this.currentSentenceIndex));
				this.dialogText.text = StringTools.SplitInLines(text, this.maxStringLength);
				if (this.dialogBand == null)
				{
					GameObject gameObject = new GameObject();
					gameObject.transform.position = new Vector3(0, 0, 999);
					gameObject.transform.localScale = Vector3.forward;
					gameObject.transform.parent = base.gameObject.transform;
					this.dialogBand = gameObject.AddComponent<GUITexture>();
					this.dialogBand.texture = (Resources.Load<Texture>("bandeau-final"));
					Rect pixelInset = this.PixelInsetFromCamera();
					pixelInset.height = this.dialogBand.texture.height;
					this.dialogBand.pixelInset = pixelInset;
					AutoAnchor aa = gameObject.AddComponent<AutoAnchor>();
					aa.anchor = TextAnchor.LowerLeft;
					aa.offsetFromAnchor = new Vector2(0, -100);
					aa.is2D = false;
					gameObject.AddComponent<ScreenResolutionAdapter>();
				}
				if (this.dialogNext == null)
				{
					GameObject gameObject = new GameObject();
					gameObject.transform.position = new Vector3(0, 0, 1000);
					gameObject.transform.localScale = Vector3.forward;
					gameObject.transform.parent = this.gameObject.transform;
					gameObject.layer = layerIndex;
					this.dialogNext = gameObject.AddComponent<GUITexture>();
					this.dialogNext.texture = (Resources.Load<Texture>("interf-btn-continuer"));
					this.dialogNext.pixelInset = this.PixelInsetFromTexture(this.dialogNext.texture, false, Camera.main.pixelRect, true);
					AutoAnchor aa = gameObject.AddComponent<AutoAnchor>();
					aa.anchor = TextAnchor.LowerRight;
					aa.offsetFromAnchor = new Vector2(this.sideMargin, -100);
					DialogNextSentenceButton button = gameObject.AddComponent<DialogNextSentenceButton>();
					button.dialogController = this;
					ScreenResolutionAdapter sra = gameObject.AddComponent<ScreenResolutionAdapter>();
					sra.minimumScreenRatio = 1f;
				}
				string currentCharacter = this.dialog.GetSentenceCharacter(this.currentSentenceIndex);
				bool displayCharacterOnLeft = currentCharacter == defaultDialogCharacter.name;
				if (displayCharacterOnLeft)
				{
					if (this.leftGUITexture == null)
					{
						this.leftGUITexture = this.CreateGUITexture(new Vector3(0, 0, 1000), true);
					}
					Texture characterTexture = this.GetTextureForCharacter(currentCharacter);
					this.leftGUITexture.texture = characterTexture; 
					this.leftGUITexture.pixelInset = this.PixelInsetFromTexture(characterTexture, true, characterSize);
					this.leftGUITexture.enabled = true;
					this.leftGUITexture.gameObject.AddComponent<ScreenResolutionAdapter>();
					if (this.rightGUITexture != null)
					{
						this.rightGUITexture.enabled = false;
					}
					this.dialogText.anchor = TextAnchor.UpperLeft;
					AutoAnchor aa = this.dialogText.GetComponent<AutoAnchor>();
					aa.offsetFromAnchor = new Vector2(-(this.sideMargin + ScreenTools.ScreenToPixelsRatio(this.leftGUITexture.pixelInset.width) + textMargin), textMargin - 100f - ScreenTools.ScreenToPixelsRatio(this.dialogBand.pixelInset.height));
				}
				else
				{
					if (this.rightGUITexture == null)
					{
						this.rightGUITexture = this.CreateGUITexture(new Vector3(0, 0, 1000), false);
					}
					Texture characterTexture = this.GetTextureForCharacter(currentCharacter);
					this.rightGUITexture.texture = characterTexture;
					this.rightGUITexture.pixelInset = this.PixelInsetFromTexture(characterTexture, false, characterSize);
					this.rightGUITexture.enabled = true;
					this.rightGUITexture.gameObject.AddComponent<ScreenResolutionAdapter>();
					if (this.leftGUITexture != null)
					{
						this.leftGUITexture.enabled = false;
					}
					AutoAnchor aa = this.dialogText.GetComponent<AutoAnchor>();
					aa.offsetFromAnchor = new Vector2(-this.sideMargin, textMargin - 100f - ScreenTools.ScreenToPixelsRatio(this.dialogBand.pixelInset.height));
				}
				if (animated)
				{
					TweenParms tp;
					if (this.currentSentenceIndex == 0)
					{
						tp = new TweenParms();
						tp.Prop("color", Color.clear);
						tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
						HOTween.From(this.backgroundGUITexture, 0.5f, tp);
						tp = new TweenParms();
						tp.Prop("offsetFromAnchor", new Vector2(displayCharacterOnLeft ? -this.dialogBand.pixelInset.width : this.dialogBand.pixelInset.width, -100f));
						tp.Ease(EaseType.EaseOutSine);
						tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
						HOTween.From(this.dialogBand.GetComponent<AutoAnchor>(), 0.5f, tp);
					}
					if (changeCharacter)
					{
						this.dialogNext.color = new Color(0.5f, 0.5f, 0.5f, 0f);
					}
					this.dialogText.color = new Color(1f, 1f, 1f, 0f);
					if (changeCharacter)
					{
						tp = new TweenParms();
						float startOffset;
						if (displayCharacterOnLeft)
						{
							startOffset = this.leftGUITexture.pixelInset.width;
						}
						else
						{
							startOffset = -this.rightGUITexture.pixelInset.width;
						}
						tp.Prop("offsetFromAnchor", new Vector2(startOffset, 0));
						tp.Ease(EaseType.EaseOutSine);
						tp.OnComplete(delegate()
						{
							TweenParms tp2 = new TweenParms();
							tp2.Prop("color", new Color(0.5f, 0.5f, 0.5f, 1f));
							tp2.UpdateType(UpdateType.TimeScaleIndependentUpdate);
							HOTween.To(this.dialogNext, 0.5f, tp2);
							tp2 = new TweenParms();
							tp2.Prop("color", Color.black);
							tp2.UpdateType(UpdateType.TimeScaleIndependentUpdate);
							HOTween.To(this.dialogText, 0.5f, tp2);
						});
						tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
						AutoAnchor aa = displayCharacterOnLeft ? this.leftGUITexture.GetComponent<AutoAnchor>() : this.rightGUITexture.GetComponent<AutoAnchor>();
						HOTween.From(aa, 0.5f, tp);
					}
					else
					{
						tp = new TweenParms();
						tp.Prop("color", Color.black);
						tp.UpdateType(UpdateType.TimeScaleIndependentUpdate);
						HOTween.To(this.dialogText, (changeCharacter) ? 0.5f : 0.25f, tp);
					}
				}
			}
		}

		private GUITexture CreateGUITexture(Vector3 position, bool displayOnLeft)
		{
			GameObject gameObject = new GameObject();
			gameObject.transform.position = position;
			gameObject.transform.localScale = Vector3.forward;
			gameObject.transform.parent = base.gameObject.transform;
			GUITexture guiTexture = gameObject.AddComponent<GUITexture>();
			AutoAnchor aa = gameObject.AddComponent<AutoAnchor>();
			if (displayOnLeft)
			{
				aa.anchor = TextAnchor.LowerLeft;
				aa.offsetFromAnchor = new Vector2(-this.sideMargin, 0);
			}
			else
			{
				aa.anchor = TextAnchor.LowerRight;
				aa.offsetFromAnchor = new Vector2(this.sideMargin, 0);
			}
			return guiTexture;
		}

		private Rect PixelInsetFromTexture(Texture tex, bool displayOnLeft, Rect fitInRect, bool centerPivot = false)
		{
			float width = tex.width;
			float height = tex.height;
			if (fitInRect.width > 0 && fitInRect.height > 0)
			{
				if (fitInRect.width < tex.width || fitInRect.height < tex.height)
				{
					float realtiveRatio = tex.width / fitInRect.width;
					realtiveRatio = Mathf.Max(realtiveRatio, tex.height / fitInRect.height);
					width = tex.width / realtiveRatio;
					height = tex.height / realtiveRatio;
				}
			}
			float centerX = centerPivot ? -width / 2 : 0f;
			float centerY = centerPivot?-height/2: 0f;
			return displayOnLeft ? new Rect(centerX, centerY, width, height) : new Rect(-width + centerX, centerY, width, height);
		}

		private Rect PixelInsetFromCamera()
		{
			return ScreenTools.ScreenToPixelsRatio(new Rect(0, 0, Camera.main.pixelWidth, Camera.main.pixelHeight));
		}

		private Texture GetTextureForCharacter(string character)
		{
			if (!this.characterTextures.ContainsKey(character))
			{
				this.characterTextures[character] = Resources.Load<Texture>(this.characterDatabase.GetCharacterImagePath(character, "big"));
			}
			return this.characterTextures[character];
		}

		public static DialogController Create(string dialogDatabase, string dialogKey, string characterDatabase, GameObject go = null)
		{
			if (go == null)
			{
				go = new GameObject();
			}
			bool active = go.activeSelf;
			// Awake needs the fields, so it is held back until the object is activated.
			go.SetActive(false);
			DialogController controller = go.AddComponent<DialogController>();
			controller.dialogDatabase = Resources.Load<DialogDatabase>(dialogDatabase);
			controller.characterDatabase = Resources.Load<CharacterDatabase>(characterDatabase);
			controller.dialogKey = dialogKey;
			go.SetActive(active);
			return controller;
		}
	}
}
