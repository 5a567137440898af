/*
 * Attribute carrying a description string, exposed through the overridable APIDescription
 * property.
 */
using System;

namespace UtilitiesLib.Attributes.API
{
  public class APIDescriptionAttribute : Attribute
  {
    private string m_Description;

    public APIDescriptionAttribute(string description)
    {
      m_Description = description;
    }

    public virtual string APIDescription
    {
      get { return m_Description; }
    }
  }
}
