// Stand-in for the MahApps.Metro dialogs that Belsavia uses: a custom dialog is a small window
// owned by the main window, a message dialog is a MessageBox shown after the calling handler has
// returned, a progress dialog is a small window with its message and a cancel button.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public class MetroDialogSettings
    {
        public string NegativeButtonText { get; set; } = "Cancel";
    }

    public class CustomDialog : ContentControl
    {
        internal Window Host;
    }

    public class ProgressDialogController
    {
        private readonly Window window;
        private readonly TextBlock message;
        private volatile bool canceled;
        private bool closing;

        internal ProgressDialogController(Window window, TextBlock message, Button cancel)
        {
            this.window = window;
            this.message = message;
            cancel.Click += (s, e) => canceled = true;
            window.Closed += (s, e) =>
            {
                IsOpen = false;
                canceled = canceled || !closing;
            };
            IsOpen = true;
        }

        public bool IsCanceled
        {
            get { return canceled; }
        }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Does nothing here; in MahApps.Metro this switches the dialog's progress bar to
        /// indeterminate, and this window has no progress bar at all.
        /// </summary>
        public void SetIndeterminate()
        {
        }

        public void SetMessage(string text)
        {
            window.Dispatcher.Invoke(() => message.Text = text);
        }

        public Task CloseAsync()
        {
            window.Dispatcher.Invoke(() =>
            {
                closing = true;
                window.Close();
            });
            return Task.CompletedTask;
        }
    }

    public static class DialogManager
    {
        private static Window newWindow(MetroWindow owner, string title, object content)
        {
            Window window = new Window { Title = title, Content = content, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            return window;
        }

        /// <summary>
        /// Ignores settings and opens the dialog as its own window, where MahApps.Metro draws it
        /// inside the owner; the task is already complete on return.
        /// </summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, CustomDialog dialog, MetroDialogSettings settings = null)
        {
            dialog.Host = newWindow(window, window == null ? "" : window.Title, dialog);
            dialog.Host.Show();
            return Task.CompletedTask;
        }

        public static Task HideMetroDialogAsync(this MetroWindow window, CustomDialog dialog, MetroDialogSettings settings = null)
        {
            if (dialog != null && dialog.Host != null)
            {
                Window host = dialog.Host;
                dialog.Host = null;
                host.Content = null;
                host.Close();
            }
            return Task.CompletedTask;
        }

        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            // The captions are the MessageBox's own OK and Cancel, so the settings'
            // NegativeButtonText, which MahApps.Metro puts on the negative button, is not used
            // here.
            MessageBoxButton buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            TaskCompletionSource<MessageDialogResult> answer = new TaskCompletionSource<MessageDialogResult>();
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                MessageBoxResult result = window != null && window.IsVisible ? MessageBox.Show(window, message, title, buttons) : MessageBox.Show(message, title, buttons);
                answer.SetResult(result == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
            }));
            return answer.Task;
        }

        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            TextBlock text = new TextBlock { Text = message, Margin = new Thickness(10) };
            Button cancel = new Button { Content = (settings ?? new MetroDialogSettings()).NegativeButtonText, Margin = new Thickness(10), IsEnabled = isCancelable };
            StackPanel panel = new StackPanel { MinWidth = 300 };
            panel.Children.Add(text);
            panel.Children.Add(cancel);
            Window dialog = newWindow(window, title, panel);
            ProgressDialogController controller = new ProgressDialogController(dialog, text, cancel);
            dialog.Show();
            return Task.FromResult(controller);
        }
    }
}
