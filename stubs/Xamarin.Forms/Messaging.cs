// Stand-in for Xamarin.Forms (no registry here serves it): MessagingCenter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>Messages by name and sender type (and argument type); subscribers are called in the order they subscribed.</summary>
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public object Subscriber, Source;
            public string Message;
            public Type SenderType, ArgsType;
            public Action<object, object> Callback;
        }

        /// <summary>
        /// Subscribers are held by strong reference, so a subscriber stays alive and keeps being
        /// called as long as it is in this list; Xamarin.Forms keeps weak references and drops
        /// subscribers that were collected.
        /// </summary>
        static readonly List<Subscription> Subscriptions = new List<Subscription>();

        static void Add(object subscriber, string message, Type senderType, Type argsType, object source, Action<object, object> callback)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (Subscriptions)
                Subscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, SenderType = senderType, ArgsType = argsType, Source = source, Callback = callback });
        }

        static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Subscription> matches;
            lock (Subscriptions)
                matches = Subscriptions.Where(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType && (s.Source == null || ReferenceEquals(s.Source, sender))).ToList();
            foreach (var s in matches) s.Callback(sender, args);
        }


        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(sender, message, typeof(TSender), null, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(sender, message, typeof(TSender), typeof(TArgs), args);


    }
}
