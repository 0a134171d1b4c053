using System.Collections.Generic;

namespace Telvovel.XBF.Xml
{
  /// <summary>
  /// Defines the signature of location with a TAG.
  /// </summary>
  public interface ITagLocation
  {
    string AttributeName { get; set; }
    string ParamFullName { get; set; }
    string XPath { get; set; }
    string GetValue(TagXBDom tagDOM);
    /// <summary>
    /// Values are formatted for XML before writing; a missing element or attribute raises
    /// ElementNotFoundTagException.
    /// </summary>
    void SetValue(TagXBDom tagDOM, object value);
  }

  /// <summary>
  /// Defines the signature of transform between one location and many locations.
  /// </summary>
  /// <remarks>Used for Business Rules.</remarks>
  public interface ITagTransform
  {
    /// <summary>
    /// Read once; its value is copied to every target.
    /// </summary>
    TagLocation Source { get; set; }
    object SourceValue { get; set; }
    List<TagLocation> Targets { get; }
  }
}
