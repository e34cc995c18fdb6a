/*
 * Holds one XML-serializable change to a named trigger, either setting, adding to or subtracting
 * from its value in Logic.triggers. Dialog nodes and answers run these.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable]
public class TriggerAction
{
    [Serializable]
    public enum Type { [XmlEnum("set")]SetTriggerValue, [XmlEnum("inc")]IncreaseTrigger, [XmlEnum("dec")]DecreaseTrigger };

    [XmlAttribute("type")]
    public Type type;
    [XmlAttribute("name")]
    public string triggerName = string.Empty;
    [XmlAttribute("value")]
    public int subjectValue;

    public TriggerAction() { }

    /// <summary>
    /// The default value of 1 means increase and decrease step by one.
    /// </summary>
    public TriggerAction(Type newType, string name, int value = 1)
    {
        type = newType;
        triggerName = name;
        subjectValue = value;
    }

    public void Invoke()
    {
        switch (type)
        {
            case Type.SetTriggerValue:
                Logic.triggers[triggerName] = subjectValue;
                break;

            case Type.IncreaseTrigger:
                // += reads through the indexer and then writes back. An unknown trigger reads as
                // 0, so increasing it by 5 creates it at 5. A change of 0 on an existing trigger
                // sends no notification.
                Logic.triggers[triggerName] += subjectValue;
                break;

            case Type.DecreaseTrigger:
                Logic.triggers[triggerName] -= subjectValue;
                break;
        }
    }
}
