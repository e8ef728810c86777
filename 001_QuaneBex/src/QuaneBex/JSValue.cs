namespace QuaneBex
{
	/// <summary>
	/// A copy of a JS value, made while the native arguments live.
	/// </summary>
	public class JSValue
	{
		private readonly string value;

		public unsafe JSValue(Awesomium.JSValue* value)
		{
			this.value = NativeMethods.ToManagedString(&value->text);
		}

		public override string ToString()
		{
			return value;
		}
	}
}
