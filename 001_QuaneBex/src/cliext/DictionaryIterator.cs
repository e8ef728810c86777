/*
 * Gives a string dictionary a begin/end iterator interface. DictionaryRange produces a begin
 * iterator, whose enumerator is already moved to the first entry, and an end iterator, whose
 * enumerator is null. An iterator becomes equal to end once its enumerator runs out and is set to
 * null.
 */
using System;
using System.Collections.Generic;

namespace cliext
{
	internal class DictionaryRange : IDisposable
	{
		internal IDictionary<string, string> _Mycont;

		public DictionaryRange(IDictionary<string, string> _Right)
		{
			_Mycont = _Right;
		}

		public void Begin(ref DictionaryIterator result)
		{
			result = new DictionaryIterator(_Mycont, _Mycont.GetEnumerator());
		}

		public void End(ref DictionaryIterator result)
		{
			result = new DictionaryIterator(_Mycont);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class DictionaryIterator
	{
		internal IDictionary<string, string> _Mycont;
		internal IEnumerator<KeyValuePair<string, string>> _Myenum;

		public DictionaryIterator(IDictionary<string, string> _Cont, IEnumerator<KeyValuePair<string, string>> _Enum)
		{
			_Mycont = _Cont;
			_Myenum = _Enum;
			// A null enumerator marks the past-the-end position, so an empty dictionary yields a
			// begin iterator equal to end.
			if (!_Myenum.MoveNext())
				_Myenum = null;
		}

		public DictionaryIterator(IDictionary<string, string> _Cont)
		{
			_Mycont = _Cont;
			_Myenum = null;
		}

		public DictionaryIterator(DictionaryIterator _Right)
		{
			_Mycont = _Right._Mycont;
			_Myenum = _Right._Myenum;
		}

		public static KeyValuePair<string, string> Dereference(DictionaryIterator _Left)
		{
			// Dereferencing an end iterator throws NullReferenceException, because its enumerator
			// is null.
			return _Left._Myenum.Current;
		}

		public void Increment(ref DictionaryIterator result)
		{
			// This advances the enumerator that copies share, so every iterator made from this one
			// moves too. The result is a fresh wrapper, not an independent position.
			if (!_Myenum.MoveNext())
				_Myenum = null;

			result = new DictionaryIterator(this);
		}

		public bool IsEqual(DictionaryIterator _Right)
		{
			// Iterators over different dictionaries are not comparable and throw
			// InvalidOperationException. Equality is a reference comparison of enumerators.
			if (_Mycont != _Right._Mycont)
				throw new InvalidOperationException();

			return _Myenum == _Right._Myenum;
		}

		public bool IsNotEqual(DictionaryIterator _Right)
		{
			return !IsEqual(_Right);
		}
	}
}
