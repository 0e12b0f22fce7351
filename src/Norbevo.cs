/*
 * Static helpers: an error dialog that can send a bug report by mail, regex checks for e-mail
 * addresses and phone numbers, and single-value settings kept as files in isolated storage, each
 * setting named by its file.
 */
using Android.App;
using Android.Content;

using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Reflection;

public class Norbevo
{
		/// <summary>
		/// Shows an alert that can't be dismissed by Back; Ok opens a chooser for a plain-text send
		/// intent whose subject holds the assembly name and version and whose body joins message
		/// and details, and shows a toast when no app can handle it.
		/// </summary>
		public static void error (Activity context, string message, string details) {
				AlertDialog alert = new AlertDialog.Builder(context).Create();
				alert.SetCancelable(false);
				alert.SetTitle("OUCH!");
				alert.SetMessage(message+" Please report this bug.");
				alert.SetButton("Ok", (c, e) =>
				{
						AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);

						Intent sendIntent = new Intent();
						sendIntent.SetAction(Intent.ActionSend);
						sendIntent.SetType("text/plain");
						sendIntent.PutExtra(Intent.ExtraEmail, new string[]{"bugreport@support.example"});
						sendIntent.PutExtra(Intent.ExtraSubject, "Bug in "+assemblyName.Name+"("+assemblyName.Version+")");
						sendIntent.PutExtra(Intent.ExtraText, message+"\n\n"+details);
						try
						{
								context.StartActivity(Intent.CreateChooser(sendIntent, "Send mail..."));
						}
						catch (ActivityNotFoundException)
						{
								Android.Widget.Toast.MakeText(context, "There are no email clients installed.", Android.Widget.ToastLength.Short).Show();
						}
				});
				alert.SetButton2("Cancel", (c, e) => { return; });
				alert.Show();
		}
		
		
		public static bool isEmail (string text) {
				return Regex.IsMatch(text, "^\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$");
		}
		
		public static bool isTelefon (string text) {
				return Regex.IsMatch(text, @"^((\+[0-9]{2,4}( [0-9]+? | ?\([0-9]+?\) ?))|(\(0[0-9 ]+?\) ?)|(0[0-9]+? ?( |-|\/) ?))[0-9]+?[0-9 \/-]*[0-9]$");
		}
		
		
		public static void writeSetting (string filename, string content){
				IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
				// FileMode.Create replaces any earlier value, and WriteLine appends the newline
				// that readSetting strips.
				StreamWriter sw = new StreamWriter( new IsolatedStorageFileStream(filename, FileMode.Create, isoStore) );
				sw.WriteLine(content);
				sw.Close();
		}
		
		public static string readSetting (string filename, string defContent){
				IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
				StreamReader sr = null;
				
				try {
						sr = new StreamReader( new IsolatedStorageFileStream(filename, FileMode.Open, isoStore) );
						string content = sr.ReadToEnd();
						sr.Close();
						// Removes one trailing newline, so "touch" written by writeSetting reads
						// back as "touch"; any failure, such as a missing file, returns
						// defContent.
						return content.EndsWith(Environment.NewLine) ? content.Remove(content.Length - Environment.NewLine.Length) : content;
				} catch {
						return defContent;
				}
		}

		public static void deleteSetting (string filename){
				IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
				try {
						// Failures such as a missing file are ignored.
						isoStore.DeleteFile(filename);
				} catch {}
		}
}
