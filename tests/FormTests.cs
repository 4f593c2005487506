using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using MiteRa.CommonTools.Forms;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.MailChimp;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class FormTests : GameTest {
	private readonly List<string> answers = new List<string>();

	// A newsletter form with one email field posting to the endpoint, set up as a scene sets it; its answers
	// are recorded.
	private RegisterForm Form(string endpoint, string email) {
		GameObject go = Place("Newsletter", typeof(InputFieldFormElement), typeof(RegisterForm));
		InputFieldFormElement field = go.GetComponent<InputFieldFormElement>();
		RegisterForm form = go.GetComponent<RegisterForm>();
		Serialized(field, "fieldName", "email");
		Serialized(form, "elements", new FormElement[] { field });
		Serialized(form, "endpoint", endpoint);
		form.formReset = new UnityEvent();
		form.formValidated = new BoolEvent();
		form.formSubmitted = new UnityEvent();
		form.formSuccess = new UnityEvent();
		form.formSuccess.AddListener(() => answers.Add("success"));
		form.formError = new StringEvent();
		form.formError.AddListener(error => answers.Add("error: " + error));
		go.SetActive(true);
		Frames(1);
		field.GetComponent<InputField>().text = email;
		return form;
	}

	// Submits, then steps frames until the answer has come back.
	private void Submit(RegisterForm form) {
		int count = answers.Count;
		form.Submit();
		for (int i = 0; i < 1000 && answers.Count == count; i++) {
			Frames(1);
			Thread.Sleep(5);
		}
	}

	[Fact]
	public void SubscribingTwiceReachesSuccessThenTheLocalisedMemberExists() {
		using (StandIn server = new StandIn("newsletter 0")) {
			RegisterForm form = Form(server.Url, "diver@example.com");
			Submit(form);
			Assert.Equal(new[] { "success" }, answers);
			Assert.Equal(new[] { "member {\"email\":\"diver@example.com\",\"language\":\"en\"}" }, server.Records);

			Submit(form);
			Assert.NotNull(L10n.GetText("txt-newsletter-member_exists"));
			Assert.Equal(new[] { "success", "error: " + L10n.GetText("txt-newsletter-member_exists") }, answers);

			// A request sent again before the first has answered replaces it: only the newer is answered.
			answers.Clear();
			form.Submit();
			form.GetComponent<InputField>().text = "pilot@example.com";
			Submit(form);
			for (int i = 0; i < 100; i++) {
				Frames(1);
				Thread.Sleep(5);
			}
			Assert.Equal(new[] { "success" }, answers);
			Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));
		}
	}

	[Fact]
	public void AFailedRequestReachesFormErrorWithTheRequestError() {
		// The port of a stand-in that has stopped: nothing listens there.
		string endpoint;
		using (StandIn closed = new StandIn("newsletter 0")) {
			endpoint = closed.Url;
		}
		Submit(Form(endpoint, "diver@example.com"));
		Assert.Single(answers);
		Assert.StartsWith("error: ", answers[0]);
		Assert.True(answers[0].Length > "error: ".Length);
	}
}
