/*
 * Models one named, typed rule parameter that is filled from a BT2 configuration interface object
 * or from an XML element, and is written back out as XML. The two Refresh overloads compare each
 * incoming field with the stored one, overwrite only what differs and report whether anything
 * changed. The Value setter converts, stores and raises ParameterChanged. Form, GroupFullName and
 * Name are derived lazily from the dotted FullName and cached, and Refresh clears the Form and
 * GroupFullName caches when FullName changes. The constructor, setter and BT2 Refresh convert
 * values by reading _dataType, so the type must be set before a value is converted.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;

using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Rules {
  public class PrimusParameter : XBObject, IParameter {
    public PrimusParameter( string fullName = "" , ParamDataType dataType = ParamDataType.String , dynamic value = null , string name = "" , string description = "" , bool enabled = true , bool visible = true , bool valid = true , string form = "" , IParameterConstraints constraints = null ) {
      _fullName = fullName;
      _dataType = dataType;

      // _dataType is assigned above first because the conversion reads it. With the default String
      // type, a value of 5 is stored as "5". A null value becomes the empty string without any
      // conversion.
      if( value == null ) {
        _value = "";
      }
      else {
        _value = convertToMatchDataType( value );
      }

      _name = name;
      _description = description;
      _enabled = enabled;
      _visible = visible;
      _valid = valid;
      _form = form;

      // With no constraints given, an empty PrimusParameterConstraints is used, so Constraints is
      // non-null and IsInitialized can be true.
      if( constraints == null ) {
        _constraints = new PrimusParameterConstraints( "" , "" , "" , "" , "" , "" , "" );
      }
      else {
        _constraints = constraints;
      }
    }

    /// <summary>
    /// Create a parameter from an IBT2Parameter object.
    /// </summary>
    internal PrimusParameter( BT2CONFIGINTERFACELib.IBT2Parameter primusParam ) {
      // Fields start at their defaults, so Refresh treats each differing source field as a change.
      // The "" default of _value lets Refresh call GetType on it.
      Refresh( primusParam );
    }

    /// <summary>
    /// Create a parameter from a PrimusParameter XML fragment represented as an XElement.
    /// </summary>
    public PrimusParameter( XElement xParam ) {
      Refresh( xParam );
    }

    protected override void Dispose( bool disposing ) {
      // The IsDisposed guard makes a repeated call do nothing. The finally block lets base
      // disposal run even if clearing fails. With constraints cleared, IsInitialized turns false.
      if( !IsDisposed ) {
        try {
          _constraints = null;
        }
        finally {
          base.Dispose( disposing );
        }
      }
    }

    /// <inheritdoc />
    public IParameterConstraints Constraints { get { return _constraints; } }

    protected IParameterConstraints _constraints;

    /// <inheritdoc />
    public string Description { get { return _description; } }

    protected string _description = "";

    /// <inheritdoc />
    public ParamDataType DataType { get { return _dataType; } }

    protected ParamDataType _dataType;

    /// <inheritdoc />
    public bool Enabled { get { return _enabled; } }

    protected bool _enabled = true;

    /// <inheritdoc />
    public string Form {
      get {
        // Example: FullName "A.B.C" gives Form "B". With no dot the form is empty, and an empty
        // result is recomputed on every read.
        if( string.IsNullOrEmpty( _form ) ) {
          string[] nameParts = FullName.Split( '.' );

          if( nameParts.Count() >= 2 ) {
            _form = nameParts[ nameParts.Count()-2 ];
          }
          else {
            _form = "";
          }
        }

        return _form;
      }
    }

    protected string _form = "";

    /// <inheritdoc />
    public string GroupFullName {
      get {
        // Example: "A.B.C" gives "A.B". No dot, or a dot only at index 0, gives an empty group.
        if( string.IsNullOrEmpty( _groupFullName ) ) {
          string fullName = FullName;

          int lastIndexOfDot = fullName.LastIndexOf( '.' );

          if( lastIndexOfDot > 0 ) {
            _groupFullName = fullName.Substring( 0 , lastIndexOfDot );
          }
          else {
            _groupFullName = "";
          }
        }

        return _groupFullName;
      }
    }

    protected string _groupFullName = "";

    /// <inheritdoc />
    public string FullName { get { return _fullName; } }

    protected string _fullName = "";

    /// <inheritdoc />
    public override bool IsInitialized { get { return base.IsInitialized && !string.IsNullOrEmpty( FullName ) && Constraints != null; } }

    /// <inheritdoc />
    public string Key { get { return FullName; } }

    /// <inheritdoc />
    public string Name {
      get {
        // A name set by the constructor or by Refresh wins. Otherwise the last dotted segment is
        // used: "A.B.C" gives "C", and a FullName without a dot is returned whole.
        if( string.IsNullOrEmpty( _name ) ) {
          string[] nameParts = FullName.Split( '.' );
          _name = nameParts[ nameParts.Count()-1 ];
        }

        return _name;
      }
    }

    protected string _name = "";

    /// <inheritdoc />
    public bool Valid { get { return _valid; } }

    protected bool _valid = true;

    /// <inheritdoc />
    public virtual dynamic Value {
      get {
        return _value;
      }
      set {
        // If conversion throws RulesException, the stored value stays as it was and no event is
        // raised.
        dynamic newValue = convertToMatchDataType( value );

        // Only a real change stores the value and raises ParameterChanged, so assigning the
        // current value again fires no event. Equals also compares the empty string a parameter
        // built without a value holds with a value of another type.
        if( !object.Equals( _value , newValue ) ) {
          _value = newValue;
          // Subclass actions finish before handlers are notified, so handlers see their effects.
          doValueChangedActions();
          onParameterChanged( new ParameterChangedEventArgs( FullName ) );
        }
      }
    }

    protected dynamic _value = "";

    /// <inheritdoc />
    public virtual string ValueDescription { get { return IsInitialized ? Constraints.GetValueDescription( Value.ToString() ) : ""; } }

    /// <inheritdoc />
    public bool Visible { get { return _visible; } }

    protected bool _visible = true;

    /// <inheritdoc />
    public bool GetValueAsBool() {
      bool result = false;

      // A string value is read as an integer, so "0" is false and any other integer, such as "2",
      // is true.
      if( _value.GetType() == typeof( string ) ) {
        result = Convert.ToBoolean( Convert.ToInt32( _value ) );
      }
      else {
        try {
          // Other types go through Convert.ToBoolean, and a FormatException yields false.
          result = Convert.ToBoolean( _value );
        }
        catch( FormatException ) {
          result = false;
        }
      }

      return result;
    }

    /// <inheritdoc />
    public decimal GetValueAsDecimal() {
      decimal result = 0;

      try {
        // Both unparsable and out-of-range values give 0.
        result = Convert.ToDecimal( _value );
      }
      catch( FormatException ) {
        result = 0;
      }
      catch( OverflowException ) {
        result = 0;
      }

      return result;
    }

    /// <inheritdoc />
    public double GetValueAsDouble() {
      double result = 0;

      try {
        // A FormatException yields 0. Any other exception propagates to the caller.
        result = Convert.ToDouble( _value );
      }
      catch( FormatException ) {
        result = 0;
      }

      return result;
    }

    /// <inheritdoc />
    public int GetValueAsInt() {
      int result = 0;

      try {
        // A FormatException yields 0. Any other exception propagates to the caller.
        result = Convert.ToInt32( _value );
      }
      catch( FormatException ) {
        result = 0;
      }

      return result;
    }

    /// <inheritdoc />
    public string GetValueAsString() {
      return _value.ToString();
    }

    /// <summary>
    /// Refresh Parameter based on given primus Parameter.
    /// Return true if something has changed.
    /// </summary>
    internal bool Refresh( BT2CONFIGINTERFACELib.IBT2Parameter primusParameter ) {
      bool changed = false;

      string fullName = primusParameter.Fullname;

      // A new FullName invalidates the cached Form and GroupFullName so they are derived again on
      // next read.
      if( _fullName != fullName ) {
        _fullName = fullName;
        _form = "";
        _groupFullName = "";
        changed = true;
      }

      // The source type is cast to its integer and parsed back as ParamDataType, so members are
      // matched by numeric value.
      ParamDataType dataType = (ParamDataType) Enum.Parse( typeof( ParamDataType ) , ( ( int )primusParameter.Data.DataType ).ToString() );

      if( _dataType != dataType ) {
        _dataType = dataType;
        changed = true;
      }

      // Converted after _dataType is updated above, so the value follows the new type.
      dynamic value = convertToMatchDataType( primusParameter.Value );

      // The type check comes first and short-circuits, so the dynamic != only compares values of
      // the same type. A type change alone counts as a change.
      if( _value.GetType() != value.GetType() || _value != value ) {
        _value = value;
        changed = true;
      }

      string description = primusParameter.Description;

      if( _description != description ) {
        _description = description;
        changed = true;
      }

      // Source flags are negated here and below: Disabled, Invalid and ReadOnly become Enabled,
      // Valid and Visible.
      bool enabled = !primusParameter.Disabled;

      if( _enabled != enabled ) {
        _enabled = enabled;
        changed = true;
      }

      string name = primusParameter.Name;

      if( _name != name ) {
        _name = name;
        changed = true;
      }

      bool valid = !primusParameter.Invalid;

      if( _valid != valid ) {
        _valid = valid;
        changed = true;
      }

      bool visible = !primusParameter.ReadOnly;

      if( _visible != visible ) {
        _visible = visible;
        changed = true;
      }

      PrimusParameterConstraints constraints = new PrimusParameterConstraints( primusParameter );

      // A freshly built constraints object replaces the stored one only when Equals reports a
      // difference.
      if( !constraints.Equals( _constraints ) ) {
        _constraints = constraints;
        changed = true;
      }

      return changed;
    }

    /// <summary>
    /// Refresh Parameter based on given xParam element.
    /// Return true if something has changed.
    /// </summary>
    public bool Refresh( XElement xParam ) {
      bool changed = false;
      // Missing attributes fall back to defaults: empty strings and true flags. A sparse element
      // therefore resets fields it does not mention.
      string fullName = "";

      if( xParam.Attribute( "FullName" ) != null ) {
        fullName = xParam.Attribute( "FullName" ).Value;
      }

      if( _fullName != fullName ) {
        _fullName = fullName;
        _form = "";
        _groupFullName = "";
        changed = true;
      }

      ParamDataType dataType;

      if( xParam.Attribute( "DataType" ) != null ) {
        // Enum.Parse accepts either a member name or its number, which matches the integer written
        // by ToXElement.
        dataType = ( ParamDataType ) Enum.Parse( typeof( ParamDataType ) , xParam.Attribute( "DataType" ).Value );
      }
      else {
        int primaryColumnNumber;

        // Example: PrimaryColumn="1" takes the DataType of the second Column descendant, since
        // ElementAt is zero-based. Without Columns or a numeric PrimaryColumn, the type is String.
        if( xParam.Element( "Columns" ) != null
            && xParam.Element( "Columns" ).Attribute( "PrimaryColumn" ) != null
            && int.TryParse( xParam.Element( "Columns" ).Attribute( "PrimaryColumn" ).Value , out primaryColumnNumber ) ) {
          dataType = ( ParamDataType ) Enum.Parse( typeof( ParamDataType ) , xParam.Descendants( "Column" ).ElementAt( primaryColumnNumber ).Attribute( "DataType" ).Value );
        }
        else {
          dataType = ParamDataType.String;
        }
      }

      if( _dataType != dataType ) {
        _dataType = dataType;
        changed = true;
      }

      // The Value attribute is read without a check, so the element must carry it.
      string xValue = xParam.Attribute( "Value" ).Value;

      dynamic value;

      // The switch uses _dataType as just updated, so the value is converted to the incoming type.
      switch( _dataType ) {
        case ParamDataType.String:
          value = xValue;  break;

        case ParamDataType.Boolean:
          // Booleans are stored as integers in XML, so "0" is false and "1" is true.
          value = Convert.ToBoolean( Convert.ToInt32( xValue ) );  break;

        case ParamDataType.DateTime:
          value = Convert.ToDateTime( xValue );  break;

        case ParamDataType.Double:
          value = Convert.ToDouble( xValue );  break;

        case ParamDataType.Int:
          value = Convert.ToInt32( xValue );  break;

        default:
          value = xValue;  break;
      }

      // Same type-first comparison as the BT2 overload.
      if( _value.GetType() != value.GetType() || _value != value ) {
        _value = value;
        changed = true;
      }

      string description = "";

      if( xParam.Attribute( "Description" ) != null ) {
        description = xParam.Attribute( "Description" ).Value;
      }

      if( _description != description ) {
        _description = description;
        changed = true;
      }

      bool enabled = true;

      if( xParam.Attribute( "Disabled" ) != null ) {
        // Only "0" means not disabled. Any other text, such as "1", disables the parameter.
        // Invalid and ReadOnly below follow the same rule.
        enabled = xParam.Attribute( "Disabled" ).Value == "0";
      }

      if( _enabled != enabled ) {
        _enabled = enabled;
        changed = true;
      }

      string name = "";

      if( xParam.Attribute( "Name" ) != null ) {
        name = xParam.Attribute( "Name" ).Value;
      }

      if( _name != name ) {
        _name = name;
        changed = true;
      }

      bool valid = true;

      if( xParam.Attribute( "Invalid" ) != null ) {
        valid = xParam.Attribute( "Invalid" ).Value == "0";
      }

      if( _valid != valid ) {
        _valid = valid;
        changed = true;
      }

      bool visible = true;

      if( xParam.Attribute( "ReadOnly" ) != null ) {
        visible = xParam.Attribute( "ReadOnly" ).Value == "0";
      }

      if( _visible != visible ) {
        _visible = visible;
        changed = true;
      }

      PrimusParameterConstraints constraints = new PrimusParameterConstraints( xParam );

      // The constraints are replaced only when they differ from the stored ones.
      if( !constraints.Equals( _constraints ) ) {
        _constraints = constraints;
        changed = true;
      }

      return changed;
    }

    /// <summary>
    /// Returns XML representation of the parameter.
    /// </summary>
    public override string ToString() {
      return ToXElement().ToString();
    }

    /// <summary>
    /// Returns XML representation of the parameter.
    /// </summary>
    public XElement ToXElement() {
      // DataType is written as its integer, and the flags are negated back to Invalid, Disabled
      // and ReadOnly, so Refresh(XElement) can read the element again.
      XElement xParam = new XElement( "Element" ,
        new XAttribute( "FullName" , FullName ) ,
        new XAttribute( "Name" , Name ) ,
        new XAttribute( "Form" , Form ) ,
        new XAttribute( "DataType" , ( int )DataType ) ,
        new XAttribute( "Value" , TagXBDom.FormatValueForXML( Value ) ) ,
        new XAttribute( "Description" , Description ) ,
        new XAttribute( "Invalid" , XBDom.FormatValueForXML( !Valid ) ) ,
        new XAttribute( "Disabled" , XBDom.FormatValueForXML( !Enabled ) ) ,
        new XAttribute( "ReadOnly" , XBDom.FormatValueForXML( !Visible ) )
      );

      // A constraints element is added only when there are rows. The cast requires Constraints to
      // be a PrimusParameterConstraints.
      if( Constraints.Rows.Count() > 0 ) {
        XElement xParamConstraints = ( ( PrimusParameterConstraints )Constraints ).ToXElement();

        xParam.Add( xParamConstraints );
      }

      return xParam;
    }

    #region Event Handlers
    public event EventHandler<ParameterChangedEventArgs> ParameterChanged;
    #endregion //Event Handlers

    #region Helpers
    /// <summary>
    /// Converts a value to the CLR type matching _dataType: bool, DateTime, double, int or string.
    /// Any failure is wrapped in a RulesException naming the value and the data type.
    /// </summary>
    protected dynamic convertToMatchDataType( dynamic value ) {
      dynamic result = null;

      try {
        switch( _dataType ) {
          case ParamDataType.Boolean:
            if( value.GetType() == typeof( string ) ) {
              bool parsedBool = false;

              // bool.TryParse accepts "true" or "false" in any case. Other strings are parsed as
              // integers, so "1" becomes true and "0" false.
              if( bool.TryParse( value , out parsedBool ) ) {
                result = parsedBool;
              }
              else {
                result = Convert.ToBoolean( Convert.ToInt32( value ) );
              }
            }
            else {
                result = Convert.ToBoolean( value );
            }

            break;

          case ParamDataType.DateTime:
              result = Convert.ToDateTime( value );
              break;

          case ParamDataType.Double:
              result = Convert.ToDouble( value );
              break;

          case ParamDataType.Int:
              result = Convert.ToInt32( value );
              break;

          case ParamDataType.String:
            // A null value becomes the empty string instead of being passed to Convert.
            if( value == null ) {
              result = string.Empty;
            }
            else {
              result = Convert.ToString( value );
            }
            break;
            
          default:
            // Types not listed keep the value unchanged.
            result = value;
            break;
        }
      }
      catch( Exception ) {
        throw new RulesException( "Error converting value '" + value + "' to " + Enum.GetName( typeof( ParamDataType ) , _dataType ) );
      }

      return result;
    }

    /// <summary>
    /// Hook for subclasses, called by the Value setter after a change is stored and before
    /// ParameterChanged is raised. It does nothing here.
    /// </summary>
    protected virtual void doValueChangedActions() {
      return;
    }

    protected virtual void onParameterChanged( ParameterChangedEventArgs e ) {
      // With no subscribers the event is null, so it is raised only when set. Subclasses can
      // override this to change how the event is raised.
      if( ParameterChanged != null ) {
        ParameterChanged( this , e );
      }
    }
    #endregion //Helpers
  }
}
