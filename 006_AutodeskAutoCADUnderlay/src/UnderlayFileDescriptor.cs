/*
 * Describes one kind of underlay file: the definition and reference types to create, a display
 * name and a file-dialog filter string. The three constructors differ only in where the filter
 * comes from: built from a list of extensions, read from local resources by string id, or loaded
 * from an unmanaged resource DLL by numeric id.
 */
using System;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Underlay
{
  internal class UnderlayFileDescriptor
  {
    private Type m_definitionType;

    private Type m_referenceType;

    private string m_fileFilter;

    private string m_displayName;

    public Type DefinitionType
    {
      get
      {
        return m_definitionType;
      }
    }

    public Type ReferenceType
    {
      get
      {
        return m_referenceType;
      }
    }

    public string FileFilter
    {
      get
      {
        return m_fileFilter;
      }
    }

    public string DisplayName
    {
      get
      {
        return m_displayName;
      }
    }

    public UnderlayFileDescriptor(Type definitionType, Type referenceType, string displayName, string[] supportedExtensions)
    {
      m_definitionType = definitionType;
      m_referenceType = referenceType;
      m_displayName = displayName;
      // Each extension adds an entry that starts with "|.", and then "||*.*" is appended. For
      // example, {"pdf","dwf"} gives "|.pdf|.dwf||*.*", and an empty array gives just "||*.*".
      string filter = "";
      foreach (string extension in supportedExtensions)
      {
        filter = filter + "|." + extension;
      }

      filter += "||*.*";
      m_fileFilter = filter;
    }

    public UnderlayFileDescriptor(Type definitionType, Type referenceType, string displayName, string filterStringId)
    {
      m_definitionType = definitionType;
      m_referenceType = referenceType;
      m_displayName = displayName;
      m_fileFilter = LocalResources.GetString(filterStringId);
    }

    public UnderlayFileDescriptor(Type definitionType, Type referenceType, string displayName, int extensionResourceId)
    {
      m_definitionType = definitionType;
      m_referenceType = referenceType;
      m_displayName = displayName;
      m_fileFilter = UnmanagedResource.LoadString(UnmanagedResource.GetResourceHandle("Acad2009X2Res.dll"), extensionResourceId);
    }
  }
}
