using System;

public class NamespaceCountAttribute : Attribute
{
    public string ns;
    public int count;

    public NamespaceCountAttribute(int a, string b) { count = a; ns = b; }
}
