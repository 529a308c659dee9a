/*
 * Sends analytics events to Firebase Analytics and is registered as the IEventTracker dependency
 * service. The two shorter SendEvent overloads pass into the dictionary overload. That overload
 * logs the event with no parameters when none are given, or else copies each pair into an Android
 * Bundle as a string.
 */
using System.Collections.Generic;

using JallaVio.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(JallaVio.Droid.Service.EventTrackerDroid))]

namespace JallaVio.Droid.Service
{
    public class EventTrackerDroid : IEventTracker
    {
        public void SendEvent(string eventId)
        {
            this.SendEvent(eventId, null);
        }

        public void SendEvent(string eventId, string paramName, string value)
        {
            // Builds a one-entry dictionary, and a null paramName throws when it is added as a
            // key.
            this.SendEvent(eventId, new Dictionary<string, string>
            {
                { paramName, value}
            });
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            // The Firebase instance is looked up from Forms.Context on every call rather than kept
            // in a field.
            Firebase.Analytics.FirebaseAnalytics firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(Forms.Context);
            if (parameters == null)
            {
                firebaseAnalytics.LogEvent(eventId, null);
            }
            else
            {
                Android.OS.Bundle bundle = new Android.OS.Bundle();

                foreach (KeyValuePair<string, string> param in parameters)
                {
                    bundle.PutString(param.Key, param.Value);
                }
                firebaseAnalytics.LogEvent(eventId, bundle);
            }
        }
    }
}
