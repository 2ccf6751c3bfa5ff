/*
 * Provides test doubles for the shell's views. TestView counts each Show and releases a semaphore,
 * so a test can wait with WaitShown once for every time a controller shows the view. The
 * subclasses store what a controller hands them, such as accounts, the authorisation response, the
 * farm guid or the sign-in result, and then call Show, so each handler call also counts as a show.
 * TestAuthenticateView answers at once, and TestShell remembers the modal view.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using Xunit;

namespace ValreTra.FarmManager.Tests
{
	/// <summary>
	/// Stands for a screen: counts what the controller shows and lets the test wait for it.
	/// </summary>
	public class TestView : IView
	{
		/// <summary>
		/// Starts at zero: each Show adds one and each WaitShown takes one. Two shows allow two
		/// waits, while a wait made before any show blocks for up to 20 seconds.
		/// </summary>
		readonly SemaphoreSlim shown = new SemaphoreSlim(0);

		public event EventHandler DidShow;
		public event EventHandler DidClose;

		public bool Closed { get; private set; }

		public int Shows { get; private set; }

		public virtual void Show()
		{
			// Clears Closed, so a view that was closed and then shown again reads as open.
			Closed = false;
			Shows++;
			shown.Release();
		}

		public void WaitShown() => Assert.True(shown.Wait(TimeSpan.FromSeconds(20)), GetType().Name + " was not shown");

		public Task CloseAsync()
		{
			Close();
			return Task.CompletedTask;
		}

		public void Close()
		{
			Closed = true;
			// DidClose is raised after Closed is set, so its handlers already see the view as
			// closed.
			DidClose?.Invoke(this, EventArgs.Empty);
		}

		public void Refresh()
		{
		}
	}

	public class TestAccountsView : TestView, IAccountsView
	{
		public List<IAccount> Accounts = new List<IAccount>();
		public AuthoriseResponse Authorised;
		public bool RegistrationFailed;

		public void Show(IEnumerable<IAccount> farms)
		{
			// The sequence is copied into a new list, so Accounts holds the farms as they were
			// when Show was called.
			Accounts = new List<IAccount>(farms);
			Show();
		}

		public Action<IAccount> Select { get; set; }
		public Action<string, string> Authorise { get; set; }
		public Action<string, string> Register { get; set; }
		public bool Busy { get; set; }

		/// <summary>
		/// Reset goes through Show, so it counts as one more show.
		/// </summary>
		public void Reset(IEnumerable<IAccount> farms) => Show(farms);

		public void HandleAuthenticationResponse(AuthoriseResponse resp)
		{
			Authorised = resp;
			Show();
		}

		public void HandleRegistrationFailed()
		{
			RegistrationFailed = true;
			Show();
		}

		public void UnableToSelectAccount() => Show();

		/// <summary>
		/// Accepts every account.
		/// </summary>
		public bool HandleAccountAdded(IAccount account) => true;
	}

	public class TestSignInView : TestView, ISignInView
	{
		public Guid FarmGuid;
		public bool? Succeeded;

		public void Show(Guid farmGuid)
		{
			FarmGuid = farmGuid;
			Show();
		}

		public Action<string> SignIn { get; set; }

		public void HandleSignInComplete(bool success)
		{
			Succeeded = success;
			Show();
		}
	}

	public class TestHomeView : TestView, IHomeView
	{
		public List<IHomeAction> Actions { get; set; }
	}

	public class TestSettingsView : TestView, ISettingsView
	{
		public event Action<Shell.Entites.Settings> SaveSettings;

		/// <summary>
		/// SaveSettings needs a subscriber, because invoking it with none throws a
		/// NullReferenceException.
		/// </summary>
		public void Save(Shell.Entites.Settings settings) => SaveSettings(settings);
	}

	public class TestAuthenticateView : IAuthenticateView
	{
		public string Password;
		public string Answer;

		public void Show(Action<bool> authenticated, string password, bool resetContentPanel = true)
		{
			Password = password;
			// Answers synchronously with whether Answer equals the password. When both are null,
			// as they are by default, the result is true.
			authenticated(Answer == password);
		}
	}

	/// <summary>
	/// Stands for the shell window: keeps the view shown in its modal panel until that panel is closed.
	/// </summary>
	public class TestShell : IShellWindow
	{
		public IView Modal;

		/// <summary>
		/// Replaces any earlier modal view, and CloseModalView sets it back to null.
		/// </summary>
		public void ShowInModal(IView view, bool animated = true) => Modal = view;
		public void CloseModalView(bool animated = true) => Modal = null;
		/// <summary>
		/// The other panels are ignored, so only modal views can be checked.
		/// </summary>
		public void ShowInFullPanel(IView view, bool animated = true) { }
		public void ShowInNavigationPanel(IView view, bool animated = true) { }
		public void ShowInContentPanel(IView view, bool animated = true) { }
		public void ResetNavigationPanels(bool animated = true) { }
		public void ResetContentPanel(bool animated = true) { }
		public void ResetFullPanel(bool animated = true) { }
	}
}

namespace ValreTra.FarmManager.Converters
{
	/// <summary>
	/// Stands for the app's dialog height converter, a WPF value converter that the linked view model base holds.
	/// </summary>
	public class DialogHeightConverter
	{
	}
}
