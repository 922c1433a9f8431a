// Stands in for the UTNotifications plug-in: the device's local notifications. Manager.Instance keeps what the game
// schedules; nothing is shown. Host/test hook: Manager.Instance.ScheduledNotifications lists what is scheduled
// (id, title, text, seconds from scheduling, and the UTC time it is due), in scheduling order. Scheduling again with an
// id that is already scheduled replaces that notification; CancelAllNotifications empties the list.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public sealed class ScheduledNotification
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int TriggerInSeconds { get; internal set; }
        public DateTime ScheduledAtUtc { get; internal set; }
        public DateTime TriggerAtUtc { get; internal set; }

        public override string ToString()
        {
            return "#" + Id + " at " + TriggerAtUtc.ToString("u") + " (in " + TriggerInSeconds + " s): " + Title + " - " + Text;
        }
    }

    public sealed class Manager
    {
        private static readonly Manager instance = new Manager();
        private readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        public static Manager Instance => instance;

        /// <summary>What is scheduled now (host/test hook).</summary>
        public IReadOnlyList<ScheduledNotification> ScheduledNotifications => scheduled.AsReadOnly();

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id,
            IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            scheduled.RemoveAll(n => n.Id == id);
            DateTime now = DateTime.UtcNow;
            scheduled.Add(new ScheduledNotification
            {
                Id = id,
                Title = title,
                Text = text,
                TriggerInSeconds = triggerInSeconds,
                ScheduledAtUtc = now,
                TriggerAtUtc = now.AddSeconds(triggerInSeconds)
            });
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
