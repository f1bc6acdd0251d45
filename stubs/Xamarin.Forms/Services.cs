// Stand-in for Xamarin.Forms: Device, DependencyService, MessagingCenter and Command. The phone's part (the UI
// thread, opening a URI, showing an alert) is handed to the host through Device.PlatformServices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IPlatformServices
    {
        void BeginInvokeOnMainThread(Action action);
        void OpenUriAction(Uri uri);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string WinPhone = "WinPhone";

        public static IPlatformServices PlatformServices { get; set; }
        /// <summary>
        /// Both report iOS here, whatever the host runs on; in Xamarin.Forms they report the
        /// platform the app actually runs on.
        /// </summary>
        public static TargetPlatform OS => TargetPlatform.iOS;
        public static string RuntimePlatform => iOS;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (PlatformServices == null) action();
            else PlatformServices.BeginInvokeOnMainThread(action);
        }

        public static void OpenUri(Uri uri) => PlatformServices?.OpenUriAction(uri);
    }

    public static class DependencyService
    {
        static readonly List<Type> registered = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        // a new registration (a new start of the app) gets a new instance
        public static void Register<T>() where T : class
        {
            lock (registered)
            {
                if (!registered.Contains(typeof(T))) registered.Add(typeof(T));
                instances.Remove(typeof(T));
            }
        }

        public static T Get<T>() where T : class
        {
            lock (registered)
            {
                var type = registered.FirstOrDefault(t => typeof(T).GetTypeInfo().IsAssignableFrom(t.GetTypeInfo()));
                if (type == null) return null;
                if (!instances.TryGetValue(type, out var instance))
                    instances[type] = instance = Activator.CreateInstance(type);
                return (T)instance;
            }
        }
    }

    public static class MessagingCenter
    {
        class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type Sender, Args;
            public Action<object, object> Callback;
        }

        static readonly List<Subscription> subscriptions = new List<Subscription>();

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            lock (subscriptions)
                subscriptions.Add(new Subscription
                {
                    Subscriber = new WeakReference(subscriber), Message = message, Sender = typeof(TSender), Args = typeof(TArgs),
                    Callback = (s, a) => { if (source == null || source == s) callback((TSender)s, (TArgs)a); }
                });
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            List<Subscription> matching;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                matching = subscriptions.Where(s => s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs)).ToList();
            }
            foreach (var s in matching) s.Callback(sender, args);
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        /// <summary>
        /// A null execute is accepted here and fails only when Execute runs; Xamarin.Forms throws
        /// ArgumentNullException in the constructor.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute = null) { this.execute = execute; this.canExecute = canExecute; }
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
