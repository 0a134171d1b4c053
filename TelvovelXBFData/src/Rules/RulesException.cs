using System;

namespace Telvovel.XBF.Rules
{
   /// <summary>
   /// Base exception class for the rules classes.
   /// </summary>
   public class RulesException : ApplicationException
   {
      /// <summary>
      /// Initializes a new instance of the RulesException class.
      /// </summary>
		public RulesException()
		{
		}
      /// <summary>
      /// Initializes a new instance of the RulesException class, given
      /// an exception message.
      /// </summary>
      /// <param name="message">The exception message.</param>
		public RulesException(String message) : base(message)
		{
		}
      /// <summary>
      /// Initializes a new instance of the RulesException class, given
      /// an exception message and an inner exception.
      /// </summary>
      /// <param name="message">The exception message.</param>
      /// <param name="innerException">The inner exception.</param>
		public RulesException(String message, Exception innerException) : base (message, innerException)
		{
		}
   }

    /// <summary>
    /// Derives from RulesException, so a handler for RulesException also catches this type. A catch
    /// block for this type must come before one for RulesException, since C# rejects a derived-type
    /// catch placed after its base. Adds no members; only the type tells it apart.
    /// </summary>
    public class RulesBusyException : RulesException
   {
      /// <summary>
      /// Initializes a new instance of the RulesBusyException class.
      /// </summary>
		public RulesBusyException()
		{
		}
      /// <summary>
      /// Initializes a new instance of the RulesBusyException class, given
      /// an exception message.
      /// </summary>
      /// <param name="message">The exception message.</param>
		public RulesBusyException(String message) : base(message)
		{
		}
      /// <summary>
      /// Initializes a new instance of the RulesBusyException class, given
      /// an exception message and an inner exception.
      /// </summary>
      /// <param name="message">The exception message.</param>
      /// <param name="innerException">The inner exception.</param>
		public RulesBusyException(String message, Exception innerException) : base (message, innerException)
		{
		}
   }

   /// <summary>
   /// Also derives from RulesException and is a sibling of RulesBusyException, so catching one
   /// never catches the other. The message and inner exception are passed unchanged through
   /// RulesException to ApplicationException.
   /// </summary>
   public class RulesInstanceUnavailableException : RulesException
   {
      /// <summary>
      /// Initializes a new instance of the RulesInstanceUnavailableException class.
      /// </summary>
		public RulesInstanceUnavailableException()
		{
		}
      /// <summary>
      /// Initializes a new instance of the RulesInstanceUnavailableException class, given
      /// an exception message.
      /// </summary>
      /// <param name="message">The exception message.</param>
		public RulesInstanceUnavailableException(String message) : base(message)
		{
		}
      /// <summary>
      /// Initializes a new instance of the RulesInstanceUnavailableException class, given
      /// an exception message and an inner exception.
      /// </summary>
      /// <param name="message">The exception message.</param>
      /// <param name="innerException">The inner exception.</param>
		public RulesInstanceUnavailableException(String message, Exception innerException) : base (message, innerException)
		{
		}
   }
}
