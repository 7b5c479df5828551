/*
 * Looks up users through `ActiveDirectoryFetcher` by a whenChanged filter and marks each one Add
 * or Update by comparing its whenCreated with the same time. Subscriptions poll one domain each.
 * The `_subscriptions` map is keyed by domain without regard to case and is locked on every read
 * or write. Each `Subscription` holds its callbacks, the time of its last poll and its timer. The
 * first subscribe for a domain starts its timer, and removing the last callback disposes the timer
 * and drops the entry. A poll locks its own subscription, so a tick that comes while the previous
 * one still runs is skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.ContactSourceNotifications;

namespace welvitec.ECOPlatform.Core.ActiveDirectory.Notify
{
    /// <summary>
    /// Finds the users changed since a time (whenChanged), and polls a domain for them on behalf of
    /// subscribers. Deletions are not reported.
    /// </summary>
    public class ActiveDirectoryNotify
    {
        private const string WhenCreated = "whenCreated";
        private const string WhenChanged = "whenChanged";
        /// <summary>
        /// The timer's due time equals the interval, so the first poll comes 60 seconds after
        /// subscribing.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(60);

        private readonly string[] _attributeNames;
        private readonly bool _recursive;
        private readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>(StringComparer.OrdinalIgnoreCase);

        public ActiveDirectoryNotify(string[] attributeNames, bool recursive)
        {
            _attributeNames = attributeNames ?? new string[0];
            _recursive = recursive;
        }

        /// <summary>
        /// Users of the domains whose whenChanged is at or after sinceUtc: Add when they were also
        /// created since then, else Update.
        /// </summary>
        public IEnumerable<ChangedItem> LoadContacts(DateTime sinceUtc, string[] domains)
        {
            // Whole seconds only: a since time of 12.7 seconds past the minute becomes 12, so a
            // change made earlier in that same second is returned as well.
            string since = sinceUtc.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".0Z";
            // System objects are kept, so critical system users changed since then are reported
            // too.
            var fetcher = new ActiveDirectoryFetcher(ObjectClass.User, domains, _recursive)
            {
                IncludeSystemObjects = true,
                CustomFilter = WhenChanged + ">=" + since
            };

            // whenCreated is always loaded for the Add/Update choice, and the union keeps it from
            // being requested twice.
            string[] attributeNames = _attributeNames.Union(new[] { WhenCreated }, StringComparer.OrdinalIgnoreCase).ToArray();
            // An item whose whenCreated is missing or unreadable gets `MinValue` and is reported
            // as Update.
            return fetcher.FetchItems(attributeNames, null)
                .Select(item => new ChangedItem(item, ToUtc(item[WhenCreated]) >= sinceUtc.ToUniversalTime() ? ContactActionType.Add : ContactActionType.Update))
                .ToList();
        }

        /// <summary>Polls the domain every 60 seconds and hands each non-empty batch of changes to the callback.</summary>
        public void SubscribeItemsChanged(string domain, Action<IEnumerable<ChangedItem>> callback)
        {
            lock (_subscriptions)
            {
                Subscription subscription;
                if (!_subscriptions.TryGetValue(domain, out subscription))
                {
                    // Polling starts from the subscription time, so changes made before
                    // subscribing are never reported.
                    subscription = new Subscription { LastPollUtc = DateTime.UtcNow };
                    _subscriptions.Add(domain, subscription);
                    // The closure captures this domain and subscription, and ticks run on
                    // thread-pool threads.
                    subscription.Timer = new Timer(state => Poll(domain, subscription), null, PollInterval, PollInterval);
                }
                // The same callback added twice is called twice per batch; one unsubscribe removes
                // only one of the two.
                subscription.Callbacks.Add(callback);
            }
        }

        /// <summary>Removes the callback; the domain is no longer polled once its last callback is gone.</summary>
        public void UnsubscribeItemsChanged(string domain, Action<IEnumerable<ChangedItem>> callback)
        {
            lock (_subscriptions)
            {
                Subscription subscription;
                // An unknown domain is ignored.
                if (!_subscriptions.TryGetValue(domain, out subscription))
                    return;
                subscription.Callbacks.Remove(callback);
                if (subscription.Callbacks.Count == 0)
                {
                    subscription.Timer.Dispose();
                    _subscriptions.Remove(domain);
                }
            }
        }

        private void Poll(string domain, Subscription subscription)
        {
            // Returns at once while another poll of this subscription holds the lock.
            if (!Monitor.TryEnter(subscription))
                return;
            try
            {
                // The time is taken before the query, so changes made while it runs fall into the
                // next window instead of being lost.
                DateTime pollUtc = DateTime.UtcNow;
                List<ChangedItem> items = LoadContacts(subscription.LastPollUtc, new[] { domain }).ToList();
                // This is set only after the query succeeds, so after an exception the next poll
                // starts from the same time again.
                subscription.LastPollUtc = pollUtc;
                if (items.Count == 0)
                    return;

                Action<IEnumerable<ChangedItem>>[] callbacks;
                // The copy is made under the map lock and the callbacks run outside it, so
                // subscribing or unsubscribing from inside a callback does not change the array
                // being iterated.
                lock (_subscriptions)
                    callbacks = subscription.Callbacks.ToArray();
                foreach (var callback in callbacks)
                    callback(items);
            }
            catch (Exception ex)
            {
                // An exception thrown by a callback also ends up here, and any callbacks after it
                // do not receive this batch.
                Tracer.TraceException(new Exception("Can't poll Active Directory domain [" + domain + "] for changes", ex), EntryType.Warning);
            }
            finally
            {
                Monitor.Exit(subscription);
            }
        }

        /// <summary>GeneralizedTime comes as a DateTime from some servers and as its text (yyyyMMddHHmmss.0Z) from others.</summary>
        private static DateTime ToUtc(object value)
        {
            // A Local or Unspecified value is converted as local time.
            if (value is DateTime)
                return ((DateTime)value).ToUniversalTime();
            string text = value as string;
            DateTime result;
            // Only the first 14 characters are parsed, as UTC, and the .0Z tail is skipped.
            if (text != null && text.Length >= 14 &&
                DateTime.TryParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                                       DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
                return result;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Also the lock object that keeps polls of one domain from overlapping.
        /// </summary>
        private sealed class Subscription
        {
            public readonly List<Action<IEnumerable<ChangedItem>>> Callbacks = new List<Action<IEnumerable<ChangedItem>>>();
            public DateTime LastPollUtc;
            public Timer Timer;
        }
    }
}
