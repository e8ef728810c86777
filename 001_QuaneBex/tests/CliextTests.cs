/*
 * Checks a begin/end iterator pair over a Dictionary. Begin and End write their iterators through
 * ref, Increment advances, and Dereference yields the current pair. Iterators from different
 * dictionaries cannot be compared.
 */
using System;
using System.Collections.Generic;
using cliext;
using Xunit;

public class CliextTests
{
	[Fact]
	public void IteratingFromBeginToEndVisitsEachPairOnce()
	{
		var dictionary = new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" };
		DictionaryIterator it = null, end = null;
		new DictionaryRange(dictionary).Begin(ref it);
		new DictionaryRange(dictionary).End(ref end);

		var seen = new List<KeyValuePair<string, string>>();
		// Increment writes the advanced iterator back into it.
		for (; it.IsNotEqual(end); it.Increment(ref it))
			seen.Add(DictionaryIterator.Dereference(it));

		// Compared as sequences, so the pairs must come in the dictionary's own enumeration order.
		Assert.Equal(dictionary, seen);
	}

	[Fact]
	public void EmptyBeginIsEndAndIteratorsOfTwoDictionariesDoNotCompare()
	{
		var empty = new DictionaryRange(new Dictionary<string, string>());
		DictionaryIterator begin = null, end = null, other = null;
		empty.Begin(ref begin);
		empty.End(ref end);
		new DictionaryRange(new Dictionary<string, string>()).End(ref other);

		Assert.True(begin.IsEqual(end));
		// Both dictionaries are empty, yet comparing their ends throws, so iterators compare only
		// within one source.
		Assert.Throws<InvalidOperationException>(() => end.IsEqual(other));
	}
}
