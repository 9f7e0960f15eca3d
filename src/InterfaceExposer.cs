// Missing game type, written from its callers: shows a Component field as "the component implementing this interface" in the inspector.
using System;
using UnityEngine;

public class InterfaceExposer : PropertyAttribute
{
    public readonly string label;
    public readonly Type interfaceType;

    public InterfaceExposer(string label, Type interfaceType)
    {
        this.label = label;
        this.interfaceType = interfaceType;
    }
}
