/*
 * Holds an event's arguments as an untyped object array for general handlers and filters; GetArg
 * casts the element at an index.
 */
namespace CALTAVIA.Event
{
	using System;

	public sealed class EventRelated : IDisposable
	{
		object[] args;

		public EventRelated(object[] args)
		{
			this.args = args;
		}

		public T GetArg<T>(int index)
		{
			return (T)args[index];
		}

		public int CountArgs
		{
			get
			{
				if (!args.IsNull())
				{
					return args.Length;
				}
				return 0;
			}
		}

		public void Dispose()
		{
			args = null;
		}
	}
}
