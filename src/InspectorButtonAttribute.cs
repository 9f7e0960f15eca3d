/*
 * Declares two inspector property attributes: a marker that holds no data, and a method attribute
 * that stores the method name given to its constructor.
 */
using UnityEngine;

public class DisplayWithoutEdit : PropertyAttribute
{
    public DisplayWithoutEdit()
    {

    }
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public readonly string MethodName;

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }
}
