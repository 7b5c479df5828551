using System;

namespace welvitec.Core
{
	/// <summary>
	/// An event-argument class that wraps a single argument.
	/// </summary>
	/// <typeparam name="A">The type of the argument.</typeparam>
	public class EventArgs<A> : EventArgs
	{
		#region Properties
		/// <summary>
		/// Gets the argument wrapped by this event-argument object.
		/// </summary>
		public A Argument { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the welvitec.Core.EventArgs`1 class using passed arguments.
		/// </summary>
		/// <param name="argument">The argument wrapped by this event-argument object.</param>
		public EventArgs(A argument)
		{
			// The setter is private, so the argument cannot change after construction.
			this.Argument = argument;
		}
		#endregion
	}

	/// <summary>
	/// An event-argument class that represents a single argument and a tag.
	/// </summary>
	/// <typeparam name="A">The type of the argument.</typeparam>
	/// <typeparam name="T">The type of the tag.</typeparam>
	public class EventArgs<A, T> : EventArgs
	{
		#region Properties
		/// <summary>
		/// Gets the argument wrapped by this event-argument object.
		/// </summary>
		public A Argument { get; private set; }

		/// <summary>
		/// Gets the user-define tag wrapped by this event-argument object.
		/// </summary>
		public T Tag { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the welvitec.Core.EventArgs`2 class using passed arguments.
		/// </summary>
		/// <param name="argument">The argument wrapped by this event-argument object.</param>
		/// <param name="tag">The user-defined tag wrapped by this event-argument object.</param>
		public EventArgs(A argument, T tag)
		{
			// Argument and tag are both fixed at construction; handlers can read them but not
			// replace them.
			this.Argument = argument;
			this.Tag = tag;
		}
		#endregion
	}

	/// <summary>
	/// An event-argument class that represents a single argument and two tags.
	/// </summary>
	/// <typeparam name="A">The type of the argument.</typeparam>
	/// <typeparam name="T1">The type of the first tag.</typeparam>
	/// <typeparam name="T2">The type of the second tag.</typeparam>
	public class EventArgs<A, T1, T2> : EventArgs
	{
		#region Properties
		/// <summary>
		/// Gets the argument wrapped by this event-argument object.
		/// </summary>
		public A Argument { get; private set; }

		/// <summary>
		/// Gets the first user-define tag wrapped by this event-argument object.
		/// </summary>
		public T1 Tag1 { get; private set; }

		/// <summary>
		/// Gets the second user-define tag wrapped by this event-argument object.
		/// </summary>
		public T2 Tag2 { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the welvitec.Core.EventArgs`3 class using passed arguments.
		/// </summary>
		/// <param name="argument">The argument wrapped by this event-argument object.</param>
		/// <param name="tag1">The first user-defined tag wrapped by this event-argument object.</param>
		/// <param name="tag2">The second user-defined tag wrapped by this event-argument object.</param>
		public EventArgs(A argument, T1 tag1, T2 tag2)
		{
			// All three values are set once here and stay read-only to handlers.
			this.Argument = argument;
			this.Tag1 = tag1;
			this.Tag2 = tag2;
		}
		#endregion
	}
}
