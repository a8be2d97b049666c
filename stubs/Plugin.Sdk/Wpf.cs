// Stand-in for the maker's SDK (Plugin.Sdk), its WPF part: the theme loader, the dialog service, the screen helper
// and the touch input that the plug-in's views use.
using System;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Enums
{
    public enum ProcessAttachingType
    {
        /// <summary>The dialog shows in the taskbar.</summary>
        Taskbar
    }
}

namespace Plugin.Sdk.Wpf.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>The work area of the primary screen.</summary>
        public static Rect GetPrimaryScreen() => SystemParameters.WorkArea;
    }
}

namespace Plugin.Sdk.Wpf.Controls
{
    public class TouchInputWithDescription : TextBox
    {
    }
}

namespace Plugin.Sdk.Wpf.Services
{
    public abstract class ResourceService
    {
        protected abstract string DarkThemeUri { get; }

        protected abstract string LightThemeUri { get; }

        protected abstract bool IsDarkTheme { get; }

        /// <summary>Merges the chosen theme into the WPF application's resources.</summary>
        protected void Load() =>
            Application.Current?.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(IsDarkTheme ? DarkThemeUri : LightThemeUri, UriKind.Relative)
            });
    }
}

namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        /// <summary>Resolves the view model with the parameters and shows its view in a modal window.</summary>
        bool? ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters);

        /// <summary>A modal window to type a text; gives the text typed, or the one given when cancelled.</summary>
        string ShowKeyboard(string title, string text);
    }

    public class DialogService : IDialogService
    {
        private readonly ILifetimeScope _scope;

        public DialogService(ILifetimeScope scope) => _scope = scope;

        // Both build and show their window on the plug-in's UI thread, whichever thread calls them
        public bool? ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters) =>
            Application.Current.Dispatcher.Invoke(() => ShowDialogOnUiThread<TViewModel>(attachingType, screen, parameters));

        public string ShowKeyboard(string title, string text) =>
            Application.Current.Dispatcher.Invoke(() => ShowKeyboardOnUiThread(title, text));

        private bool? ShowDialogOnUiThread<TViewModel>(ProcessAttachingType attachingType, Rect screen, Parameter[] parameters)
        {
            var viewModel = _scope.Resolve<TViewModel>(parameters);
            var view = ViewLocator.Current.ResolveView(viewModel)
                       ?? throw new InvalidOperationException($"No view for {typeof(TViewModel).Name}");
            view.ViewModel = viewModel;

            return new Window
            {
                Content = view,
                ShowInTaskbar = attachingType == ProcessAttachingType.Taskbar,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = screen.Width,
                MaxHeight = screen.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }.ShowDialog();
        }

        private static string ShowKeyboardOnUiThread(string title, string text)
        {
            var input = new TextBox { Text = text, MinWidth = 400, AcceptsReturn = true };
            var accept = new Button { Content = "OK", IsDefault = true };
            var window = new Window
            {
                Title = title,
                Content = new StackPanel { Children = { input, accept } },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            accept.Click += (_, _) => window.DialogResult = true;

            return window.ShowDialog() == true ? input.Text : text;
        }
    }
}
