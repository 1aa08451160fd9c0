/*
 * Holds a type, a value and a languages string that starts empty rather than null.
 */
using System;
using Newtonsoft.Json;

public class AuthorsElement
{
    public string type;
    public string value;
    public string languages = String.Empty;

}
