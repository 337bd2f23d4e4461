using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("ProjectMage.Tests.GameFirst", "ProjectMage.Tests")]

namespace ProjectMage.Tests
{
	/// <summary>
	/// The tests that drive the running game (collection "Game") run before the others, which set
	/// the game's statics to their own.
	/// </summary>
	public class GameFirst : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
		{
			return testCollections.OrderBy(collection => collection.DisplayName == "Game" ? 0 : 1);
		}
	}
}
