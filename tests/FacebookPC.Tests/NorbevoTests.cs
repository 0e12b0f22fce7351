/*
 * Checks Norbevo's static helpers: the error dialog, the bug-report mail it starts or the toast
 * shown when no mail app exists, the email and phone number checks, and settings that persist
 * until deleted.
 */
using Android.Content;
using Xunit;

public class NorbevoTests
{
	[Fact]
	public void ErrorDialogSendsABugReportOrSaysThatNoMailAppIsThere () {
		var d = AppTests.Start();
		Norbevo.error(d.Activity, "Boom.", "at Main");
		Assert.Contains("dialog \"OUCH!\": \"Boom. Please report this bug.\" [Ok] [Cancel] not cancelable", d.Screen());
		var screen = d.Do("button Ok");
		Assert.Contains("started android.intent.action.CHOOSER android.intent.extra.INTENT=(android.intent.action.SEND type=text/plain"
			+ " android.intent.extra.EMAIL=bugreport@support.example android.intent.extra.SUBJECT=Bug in FacebookPC(", screen);
		Assert.Contains("android.intent.extra.TEXT=Boom.\n\nat Main) android.intent.extra.TITLE=Send mail...", screen);

		// Without SEND, StartActivity throws ActivityNotFoundException. Pressing Ok must then give
		// a toast and start nothing.
		d.Apps.Remove(Intent.ActionSend);
		Norbevo.error(d.Activity, "Boom.", "at Main");
		screen = d.Do("button Ok");
		Assert.Contains("toast \"There are no email clients installed.\"", screen);
		Assert.DoesNotContain("started", screen);

		Norbevo.error(d.Activity, "Boom.", "at Main");
		Assert.DoesNotContain("toast", d.Do("button Cancel"));
		Assert.Null(d.Dialog);
	}

	[Fact]
	public void EmailAndPhoneChecks () {
		Assert.True(Norbevo.isEmail("jane.doe@mail.example.com"));
		Assert.False(Norbevo.isEmail("jane.doe@localhost"));
		Assert.False(Norbevo.isEmail("jane.doe.example.com"));
		Assert.True(Norbevo.isTelefon("+49 30 1234567"));
		Assert.True(Norbevo.isTelefon("(030) 123 45 67"));
		Assert.True(Norbevo.isTelefon("030/1234567"));
		// Seven bare digits and a number containing a letter must both be rejected.
		Assert.False(Norbevo.isTelefon("1234567"));
		Assert.False(Norbevo.isTelefon("030/12345a"));
	}

	[Fact]
	public void SettingsAreKeptUntilDeleted () {
		Norbevo.writeSetting("test", "value");
		Assert.Equal("value", Norbevo.readSetting("test", "default"));
		Norbevo.deleteSetting("test");
		Assert.Equal("default", Norbevo.readSetting("test", "default"));
	}
}
