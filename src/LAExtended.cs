/*
 * An attribute that stores a namespace string and a count in public fields.
 */
using System;

public class NamespaceCountAttribute : Attribute
{
    public string ns;
    public int count;

    public NamespaceCountAttribute(int count, string ns) { this.count = count; this.ns = ns; }
}
