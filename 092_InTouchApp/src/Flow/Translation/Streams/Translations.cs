/*
 * Persisted translation lookup whose accessors fall back rather than throw when a name is missing.
 */
using System.Collections.Generic;

using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Translation.Streams;

class Translations : PersistedStreamData 
{
  public string ResourceOrDefault(string name, string defaultValue = "")
  {
    // A key present with a null value returns null, not defaultValue.
    if (!Resources.TryGetValue(name, out var resource)) return defaultValue;

    return resource;
  }
  
  public string FormattedResourceOrEmpty(string name, params object[] args)
  {
    if (!Resources.TryGetValue(name, out var resource)) return string.Empty;
    
    // string.Format throws if the resource refers to more arguments than args holds.
    return string.Format(resource, args);
  }

  public IDictionary<string, string> Resources { get; set; } = new Dictionary<string, string>();
}
