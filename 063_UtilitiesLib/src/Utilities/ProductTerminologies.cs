/*
 * Holds process-wide product and company strings that must be assigned before they are read. Each
 * getter throws NotImplementedException while its value is null or empty. Setting SoftwareName
 * also fills SoftwareNameWithoutSpaces, which has no setter of its own.
 */
using System;

namespace Utilities
{
  public static class ProductTerminologies
  {
    /// <summary>
    /// The fields start empty, so reading any property before its setter runs throws.
    /// </summary>
    private static string m_ShortCompanyName = "";
    private static string m_LongCompanyName = "";
    private static string m_SoftwareName = "";
    private static string m_SoftwareNameWithoutSpaces = "";
    private static string m_FileDialogFilter = "";

    public static string CompanyShortName
    {
      get
      {
        if (string.IsNullOrEmpty(m_ShortCompanyName))
        {
          throw new NotImplementedException();
        }

        return m_ShortCompanyName;
      }
      set
      {
        m_ShortCompanyName = value;
      }
    }

    public static string CompanyLongName
    {
      get
      {
        if (string.IsNullOrEmpty(m_LongCompanyName))
        {
          throw new NotImplementedException();
        }

        return m_LongCompanyName;
      }
      set
      {
        m_LongCompanyName = value;
      }
    }

    public static string SoftwareName
    {
      get
      {
        if (string.IsNullOrEmpty(m_SoftwareName))
        {
          throw new NotImplementedException();
        }

        return m_SoftwareName;
      }
      set
      {
        m_SoftwareName = value;
        // Only plain space characters are removed, so "My App" becomes "MyApp".
        m_SoftwareNameWithoutSpaces = m_SoftwareName.Replace(" ",string.Empty);
      }
    }

    public static string SoftwareNameWithoutSpaces
    {
      get
      {
        if (string.IsNullOrEmpty(m_SoftwareNameWithoutSpaces))
        {
          throw new NotImplementedException();
        }

        return m_SoftwareNameWithoutSpaces;
      }
    }

    public static string ProjectFilterText
    {
      get
      {
        if (string.IsNullOrEmpty(m_FileDialogFilter))
        {
          throw new NotImplementedException();
        }

        return m_FileDialogFilter;
      }
      set
      {
        m_FileDialogFilter = value;
      }
    }
  }
}
