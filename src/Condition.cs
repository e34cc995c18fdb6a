/*
 * Holds one XML-serializable comparison between two integer operands. Each operand is either an
 * integer literal or a trigger name, and Check reads trigger names from Logic.triggers when it
 * runs. DialogAnswer keeps arrays of these to decide whether an answer is shown.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable]
[XmlRoot("condition")]
public class Condition
{
    [Serializable]
    [XmlType("ConditionType")]
    public enum Type
    {
        [XmlEnum("equal")] Equal,
        [XmlEnum("less")] Less,
        [XmlEnum("great")] Greater,
        [XmlEnum("eless")] LessOrEqual,
        [XmlEnum("egreat")] GreaterOrEqual,
        [XmlEnum("noneq")] NoneEqual,
        [XmlEnum("or")] Or,
        [XmlEnum("and")] And,
        [XmlEnum("xor")] Xor
    }

    [XmlAttribute("con")]
    public Type condition;

    [XmlAttribute("a")]
    public string firstArgumentName = string.Empty; //Trigger or const value

    [XmlAttribute("b")]
    public string secondArgumentName = string.Empty;

    public Condition() { }

    public Condition(string newValueA, Type newCondition, string newValueB)
    {
        condition = newCondition;
        firstArgumentName = newValueA;
        secondArgumentName = newValueB;
    }

    /// <summary>
    /// Shorthand for comparing a trigger with a number. With the defaults, Condition("x") checks x
    /// &gt; 0.
    /// </summary>
    public Condition(string trigger, Type newCondition = Type.Greater, int constantValue = 0)
    {
        condition = newCondition;
        firstArgumentName = trigger;
        secondArgumentName = constantValue.ToString();
    }

    public bool Check()
    {
        if (firstArgumentName == string.Empty || secondArgumentName == string.Empty)
            Debug.LogWarning("Condition contain empty value");

        int valueA;
        // Any text that parses as an integer, such as "-5", is taken as a literal. Anything else
        // is read as a trigger name, and names the indexer does not hold read as 0. Example: a =
        // "fuel", b = "3", with Greater, returns fuel > 3.
        if (!int.TryParse(firstArgumentName, out valueA))
            valueA = Logic.triggers[firstArgumentName];

        int valueB;
        if (!int.TryParse(secondArgumentName, out valueB))
            valueB = Logic.triggers[secondArgumentName];

        switch (condition)
        {
            // An enum value outside the declared list is compared as Equal.
            default:
            case Type.Equal:
                return valueA == valueB;

            case Type.NoneEqual:
                return valueA != valueB;

            case Type.Less:
                return valueA < valueB;

            case Type.LessOrEqual:
                return valueA <= valueB;

            case Type.Greater:
                return valueA > valueB;

            case Type.GreaterOrEqual:
                return valueA >= valueB;

            // The logical types count any value above zero as true, so 0 and negative values are
            // false. Xor is true when exactly one side is positive.
            case Type.Or:
                return valueA > 0 || valueB > 0;

            case Type.And:
                return valueA > 0 && valueB > 0;

            case Type.Xor:
                return !((valueA > 0) == (valueB > 0));
        }
    }
}
