/*
 * Stores named integer triggers in one shared static instance and notifies subscribers when a
 * value changes. Writes go through the string indexer, which creates a trigger on first write.
 * Per-name subscribers receive the new value; global subscribers are notified of any change.
 * Conditions read the indexer, and trigger actions write to it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;

public class Logic
{
    [Serializable]
    public class Trigger
    {
        [Serializable]
        public enum Type { [XmlEnum("t")]trigger, [XmlEnum("r")]resource, [XmlEnum("i")]item, [XmlEnum("q")]quest }

        [XmlAttribute("n")]
        public string name = string.Empty;
        [XmlAttribute("v")]
        public int value = 0;
        [XmlAttribute("t")]
        public Type type = Type.trigger;

        public Trigger(string triggerName, int triggerValue = 0, Type triggerType = Type.trigger)
        {
            name = triggerName;
            value = triggerValue;
            type = triggerType;
        }

        public Trigger() { }
    }

    //delegate to change UI resource count
    public delegate void OnResourceCountChange(int newCount);
    public delegate void OnSomeResourcesCountChange();

    static OnSomeResourcesCountChange ac;

    /// <summary>
    /// Shared store used by Condition, TriggerAction and the static Subscribe methods.
    /// </summary>
    public static Logic triggers = new Logic();

    public Dictionary<string, Trigger> triggerList = new Dictionary<string, Trigger>();
    private Dictionary<string, OnResourceCountChange> subscriptions = new Dictionary<string, OnResourceCountChange>();
    /// <summary>
    /// Starts as an empty delegate, so calling it never needs a null check.
    /// </summary>
    private OnSomeResourcesCountChange allSubscription = delegate { } ;

    public int this[string triggerName]
    {
        set
        {
            // A new name is added as a trigger-type entry and notifies even when the value is 0.
            // An existing name notifies only if its value actually changes.
            if (!triggerList.ContainsKey(triggerName))
            {
                triggerList.Add(triggerName, new Trigger(triggerName, value, Trigger.Type.trigger));
                OnTriggerChanging(triggerName, value);
            }
                
            else if (triggerList[triggerName].value != value)
            {
                triggerList[triggerName].value = value;
                OnTriggerChanging(triggerName, value);
            }                
        }

        get
        {
            // Unknown names read as 0 and are not created, so a read alone adds no entry.
            if (triggerList.ContainsKey(triggerName))
                return triggerList[triggerName].value;

            return 0;
        }
    }

    private void OnTriggerChanging(string triggerName, int newValue)
    {
        if (subscriptions.ContainsKey(triggerName))
        {
            // An entry whose delegate has become null, for example after every handler was
            // removed, is dropped instead of called.
            if (subscriptions[triggerName] != null)
                subscriptions[triggerName](newValue); // use script of this trigger subscribe
            else
                subscriptions.Remove(triggerName);
        }

        allSubscription(); // all logic subscribers
    }

    /// <summary>
    /// Handlers for the same name are combined into one multicast delegate.
    /// </summary>
    public static void Subscribe(string resourceName, OnResourceCountChange onChangeDelegate)
    {
        if (triggers != null && onChangeDelegate != null)
        {
            if (!triggers.subscriptions.ContainsKey(resourceName))
                triggers.subscriptions.Add(resourceName, onChangeDelegate);
            else
                triggers.subscriptions[resourceName] += onChangeDelegate;

            // The new handler is called once right away with the current value, 0 for an unknown
            // name, so it starts in sync.
            onChangeDelegate(triggers[resourceName]);
        }
    }

    public static void Subscribe(OnSomeResourcesCountChange onChangeDelegate)
    {
        if (triggers != null && onChangeDelegate != null)
            triggers.allSubscription += onChangeDelegate;
    }
}
