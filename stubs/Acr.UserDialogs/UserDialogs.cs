// Stand-in for Acr.UserDialogs: alerts, confirmations and the login prompt are shown as the
// Xamarin.Forms alerts of the current page, on the UI thread; loading and toasts are kept for the
// screen (LoadingTitle, Toasts).
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Top, Bottom }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class LoginConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public string LoginValue { get; set; }
        public string LoginPlaceholder { get; set; }
        public string PasswordPlaceholder { get; set; }
    }

    public class LoginResult
    {
        public LoginResult(bool ok, string loginText, string password)
        {
            Ok = ok;
            LoginText = loginText;
            Password = password;
        }

        public bool Ok { get; }
        public string LoginText { get; }
        public string Password { get; }
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public System.Drawing.Color? TextColor { get; set; }
        public ToastAction SetText(string text) { Text = text; return this; }
        public ToastAction SetTextColor(System.Drawing.Color? color) { TextColor = color; return this; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastPosition Position { get; set; } = ToastPosition.Bottom;
        public System.Drawing.Color? BackgroundColor { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public ToastAction Action { get; set; }
        public string Icon { get; set; }
        public ToastConfig SetDuration(int millis) { Duration = TimeSpan.FromMilliseconds(millis); return this; }
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null);
        IDisposable Toast(ToastConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
    }

    public class UserDialogsImpl : IUserDialogs
    {
        sealed class Nothing : IDisposable { public void Dispose() { } }

        /// <summary>Toasts not yet shown on the screen.</summary>
        public System.Collections.Concurrent.ConcurrentQueue<string> Toasts { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>The text of the loading dialog while it is shown, else null.</summary>
        public string LoadingTitle { get; private set; }

        public void ShowLoading(string title = null) => LoadingTitle = title ?? "";

        public void HideLoading() => LoadingTitle = null;

        static Task<T> OnUiThread<T>(Func<Page, Task<T>> show)
        {
            var done = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try { done.SetResult(await show(Application.Current.MainPage)); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            // The returned disposable does nothing in this stub, whereas in Acr.UserDialogs
            // disposing it dismisses the alert.
            _ = AlertAsync(message, title, okText);
            return new Nothing();
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            => OnUiThread(async page => { await page.DisplayAlert(title, message, okText ?? "OK"); return true; });

        /// <summary>
        /// cancelToken is ignored here, so the dialog stays open until a button is chosen;
        /// Acr.UserDialogs closes the dialog when the token is cancelled.
        /// </summary>
        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
            => OnUiThread(page => page.DisplayAlert(config.Title, config.Message, config.OkText, config.CancelText));

        public Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null)
            => OnUiThread(async page =>
            {
                // Login and password are asked in two separate prompts, and the password is not
                // masked, unlike the single login dialog of Acr.UserDialogs.
                var login = await page.DisplayPromptAsync(config.Title, config.LoginPlaceholder, config.OkText, config.CancelText, config.LoginPlaceholder, initialValue: config.LoginValue ?? "");
                if (login == null)
                    return new LoginResult(false, null, null);
                var password = await page.DisplayPromptAsync(config.Title, config.PasswordPlaceholder, config.OkText, config.CancelText, config.PasswordPlaceholder);
                return new LoginResult(password != null, login, password);
            });

        public IDisposable Toast(ToastConfig config)
        {
            // Only the message is kept; duration, position, colours and the action are ignored
            // here, while Acr.UserDialogs shows them.
            Toasts.Enqueue(config.Message);
            return new Nothing();
        }
    }
}
