using System;
using System.Threading;
using MiteRa.CommonTools.Messaging;
using UnityEngine;
using Xunit;

public class MessagingTests : GameTest {
	private const string Key = "0123456789abcdefghijklmnopqrstuv";
	private static readonly byte[] Token = { 0xde, 0xad, 0xbe, 0xef, 0x01 };
	private static readonly string Registered = "device {\"token\":\"" + Convert.ToBase64String(Token) + "\",\"language\":\"en\"}";

	// The device has a GCM token; a manager set up as a scene sets it polls for it and sends it.
	private static GCMNotificationsManager Manager(string url, string key) {
		new AndroidJavaClass("com.mitera.messaging.GoogleCloudMessagingUtils").SetStatic("token", Token);
		GameObject go = Place("Notifications", typeof(GCMNotificationsManager));
		GCMNotificationsManager manager = go.GetComponent<GCMNotificationsManager>();
		manager.senderId = "1234";
		manager.deviceRegistrationURL = url;
		manager.encryptionKey = key;
		go.SetActive(true);
		return manager;
	}

	// The same on iOS, where the device gives the token once the manager has registered.
	private static APNSNotificationsManager ApnsManager(string url) {
		NotificationServices.deviceToken = Token;
		GameObject go = Place("Notifications", typeof(APNSNotificationsManager));
		APNSNotificationsManager manager = go.GetComponent<APNSNotificationsManager>();
		manager.deviceRegistrationURL = url;
		manager.encryptionKey = Key;
		go.SetActive(true);
		return manager;
	}

	// Steps frames, letting the requests go, until done or the frames are spent.
	private static void RunUntil(Func<bool> done, int frames) {
		for (int i = 0; i < frames && !done(); i++) {
			Frames(1);
			Thread.Sleep(5);
		}
	}

	[Fact]
	public void AGcmTokenIsRegisteredAndSavedUnderRegisteredForAPNS() {
		using (StandIn server = new StandIn("registration 0 " + Key)) {
			GCMNotificationsManager manager = Manager(server.Url, Key);
			RunUntil(() => PlayerPrefs.HasKey("registeredForAPNS"), 1000);

			Assert.Equal(new[] { Registered }, server.Records);
			Assert.Equal("DEADBEEF01", PlayerPrefs.GetString("registeredForAPNS"));
			Frames(1);
			Assert.True(manager == null);
		}
	}

	[Fact]
	public void AnApnsManagerRegistersItsTypesAndSendsTheDeviceTokenOnceOnly() {
		using (StandIn server = new StandIn("registration 0 " + Key)) {
			APNSNotificationsManager manager = ApnsManager(server.Url);
			RunUntil(() => PlayerPrefs.HasKey("registeredForAPNS"), 1000);

			Assert.Contains("NotificationServices.RegisterForRemoteNotificationTypes Badge, Sound, Alert", EngineHost.Log);
			Assert.Equal(new[] { Registered }, server.Records);
			Assert.Equal("DEADBEEF01", PlayerPrefs.GetString("registeredForAPNS"));
			Frames(1);
			Assert.True(manager == null);

			// Started again with the same token and language, it posts nothing and goes.
			manager = ApnsManager(server.Url);
			RunUntil(() => manager == null, 200);
			Assert.True(manager == null);
			Assert.Single(server.Records);
		}
	}

	[Fact]
	public void APayloadUnderAnotherKeyIsRefusedAndSentAgainOnALaterTick() {
		using (StandIn server = new StandIn("registration 0 " + Key)) {
			GCMNotificationsManager manager = Manager(server.Url, "vutsrqponmlkjihgfedcba9876543210");
			RunUntil(() => false, 600);
			Assert.Empty(server.Records);
			Assert.False(PlayerPrefs.HasKey("registeredForAPNS"));

			manager.encryptionKey = Key;
			RunUntil(() => PlayerPrefs.HasKey("registeredForAPNS"), 1000);
			Assert.Equal(new[] { Registered }, server.Records);
		}
	}
}
