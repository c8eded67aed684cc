/*
 * Maps five SQLite tables via sqlite-net, each keyed by a unique string: a text cache, settings
 * and login key-value pairs, and image and data caches storing byte blobs with a timestamp and
 * source URL.
 */
using System;
using SQLite;

[Table("Cache")]
public class CacheEntry
{
    [PrimaryKey]
    public string Key { get; set; }
    public string Value { get; set; }
    /// <summary>
    /// Kept as text, unlike the DateTime Date columns of the two blob caches.
    /// </summary>
    public string Date { get; set; }
}

[Table("Settings")]
public class SettingsEntry
{
    [PrimaryKey]
    public string Key { get; set; }
    public string Value { get; set; }
}

[Table("Login")]
public class LoginEntry
{
    [PrimaryKey]
    public string Key { get; set; }
    public string Value { get; set; }
}

[Table("ImageCache")]
public class ImageCacheEntry
{
    [PrimaryKey]
    public string Key { get; set; }
    public byte[] Value { get; set; }
    public DateTime Date { get; set; }
    public string Url { get; set; }
}

[Table("DataCache")]
public class DataCacheEntry
{
    [PrimaryKey]
    public string Key { get; set; }
    public byte[] Value { get; set; }
    public DateTime Date { get; set; }
    public string Url { get; set; }
}
