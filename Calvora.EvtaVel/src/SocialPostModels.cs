/*
 * Three plain data holders with lowercase and snake_case property names. CallToAction and Shares
 * have getter-only properties and no constructor, so their values stay null unless something sets
 * the backing fields through reflection.
 */
using System;

public class CallToAction
{
    public string type { get; }

    public object value { get; }
}

public class Shares
{
    public string count { get; }
}

public class Coordinates
{
    public string checkin_id { get; set; }

    public string author_uid { get; set; }

    public string page_id { get; set; }

    public string target_id { get; set; }

    public string target_href { get; set; }

    public string coords { get; set; }

    public string tagged_uids { get; set; }

    /// <summary>
    /// This is a DateTime, not a DateTimeOffset, so no offset is kept with the time.
    /// </summary>
    public DateTime timestamp { get; set; }

    public string message { get; set; }

    public string target_type { get; set; }
}
