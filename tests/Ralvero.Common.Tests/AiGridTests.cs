/*
 * Checks the behaviour-tree selectors and the grid. Selectors are built from scripted Leaf nodes
 * that append their name to one shared log, so the log shows which children ran and in what order.
 * The grid tests add, remove and look up items by cell, and check the order of neighbours and of
 * enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Ralvero.Common.AI;
using Xunit;

namespace Ralvero.Common.Tests
{
	[Collection("Game")]
	public class AiGridTests
	{
		readonly GameFixture game;
		readonly List<string> log = new List<string>();

		public AiGridTests(GameFixture game)
		{
			this.game = game;
		}

		class Leaf : LeafNode
		{
			readonly List<string> log;
			readonly Queue<NodeState> results;
			public int Runs;

			public Leaf(List<string> log, string name, params NodeState[] results)
			{
				this.log = log;
				this.results = new Queue<NodeState>(results);
				Name = name;
			}

			public string Name { get; }

			public override void Execute(UpdateContext context)
			{
				Runs++;
				log.Add(Name);
				// Each run takes the next scripted state until one is left, then repeats that last
				// one. So the script Running, Success gives Running once and Success ever after.
				Status = results.Count > 1 ? results.Dequeue() : results.Peek();
			}
		}

		T Selector<T>(params (string, NodeState[])[] children) where T : Selector, new()
		{
			var selector = new T();
			foreach (var (name, results) in children) selector.ChildNodes.Add(new Leaf(log, name, results));
			return selector;
		}

		static (string, NodeState[]) Child(string name, params NodeState[] results) => (name, results);

		[Fact]
		public void BehaviorTreeRunsItsRootEachUpdate()
		{
			var root = Selector<PrioritySelector>(Child("fail", NodeState.Failed), Child("run", NodeState.Running), Child("never", NodeState.Success));
			var tree = new BehaviorTree(root);

			// The selector stops at the running child and never reaches the third; the next update
			// starts from the first child again.
			tree.Update(game.Update);
			tree.Update(game.Update);

			Assert.True(tree.Enabled);
			Assert.Equal(new[] { "fail", "run", "fail", "run" }, log);
			Assert.Equal(NodeState.Running, root.Status);
		}

		[Fact]
		public void PrioritySelectorStopsAtTheFirstChildThatSucceedsAndFailsWhenAllFail()
		{
			var first = Selector<PrioritySelector>(Child("a", NodeState.Failed), Child("b", NodeState.Success), Child("c", NodeState.Success));
			first.Execute(game.Update);
			Assert.Equal((NodeState.Success, "a b"), (first.Status, string.Join(" ", log)));

			var none = Selector<PrioritySelector>(Child("d", NodeState.Failed), Child("e", NodeState.Failed));
			none.Execute(game.Update);
			Assert.Equal(NodeState.Failed, none.Status);
		}

		[Fact]
		public void SequenceSelectorResumesAtItsRunningChildAndFailsAtTheFirstFailure()
		{
			var sequence = Selector<SequenceSelector>(Child("a", NodeState.Success), Child("b", NodeState.Running, NodeState.Success), Child("c", NodeState.Success));
			sequence.Execute(game.Update);
			Assert.Equal(NodeState.Running, sequence.Status);
			sequence.Execute(game.Update);
			Assert.Equal(NodeState.Success, sequence.Status);
			// The second run resumes at b without rerunning a, and b now succeeds, so the log
			// reads a b b c.
			Assert.Equal(new[] { "a", "b", "b", "c" }, log);

			sequence.Reset();
			Assert.Equal(NodeState.Ready, sequence.Status);
			Assert.All(sequence.ChildNodes, n => Assert.Equal(NodeState.Ready, n.Status));
			sequence.Execute(game.Update);
			// After Reset the sequence starts from a again; b's script has only Success left, so
			// all three succeed in one run.
			Assert.Equal(new[] { "a", "b", "c" }, log.Skip(4));

			var failing = Selector<SequenceSelector>(Child("d", NodeState.Success), Child("e", NodeState.Failed), Child("f", NodeState.Success));
			failing.Execute(game.Update);
			Assert.Equal(NodeState.Failed, failing.Status);
			Assert.Equal(new[] { "d", "e" }, log.Skip(7));
		}

		[Fact]
		public void RandomSelectorRunsARandomChildAndResumesARunningOne()
		{
			var random = Selector<RandomSelector>(Child("a", NodeState.Running, NodeState.Success), Child("b", NodeState.Running, NodeState.Success));
			random.Execute(game.Update);
			Assert.Equal(NodeState.Running, random.Status);
			random.Execute(game.Update);
			Assert.Equal(2, log.Count);
			// The child picked first reports Running, so the second run is expected to resume that
			// same child rather than pick again.
			Assert.Equal(log[0], log[1]);
			Assert.Equal(NodeState.Success, random.Status);

			for (int i = 0; i < 30; i++) random.Execute(game.Update);
			Assert.Contains("a", log);
			Assert.Contains("b", log);
		}

		[Fact]
		public void ConcurrentSelectorRunsEveryChildAndSucceeds()
		{
			var concurrent = Selector<ConcurrentSelector>(Child("a", NodeState.Failed), Child("b", NodeState.Running), Child("c", NodeState.Success));
			concurrent.Execute(game.Update);
			Assert.Equal(NodeState.Success, concurrent.Status);
			Assert.Equal(new[] { "a", "b", "c" }, log);

			concurrent.Reset();
			// Reset is expected to leave the failed child Failed while the other two go back to
			// Ready.
			Assert.Equal(new[] { NodeState.Failed, NodeState.Ready, NodeState.Ready }, concurrent.ChildNodes.Select(n => n.Status));
		}

		class Item : IGridItem
		{
			public string Name { get; set; }
			public Grid Parent { get; set; }
			public Point Location { get; set; }
		}

		[Fact]
		public void GridAddsRemovesAndIndexesItsItems()
		{
			var grid = new Grid(3, 2);
			var items = Enumerable.Range(0, 6).Select(i => new Item { Name = "i" + i }).ToArray();
			grid.Add(items[0]);
			grid.Add(items[1], new Point(2, 1));
			grid.Add(items[2], 1, 0);
			grid.Add(items[3]);

			// Adding without a cell takes the first empty one in row order. items[0] gets (0,0),
			// and with (1,0) already taken, items[3] gets (2,0), so 4 of the 6 cells are filled.
			Assert.Equal(new Point(2, 0), items[3].Location);
			Assert.Same(grid, items[3].Parent);
			Assert.Same(items[1], grid[2, 1]);
			Assert.Same(items[2], grid[new Point(1, 0)]);
			Assert.Null(grid[0, 1]);
			Assert.Equal((6, 2), (grid.Capacity, grid.EmptyGridCount));
			Assert.Throws<AccessViolationException>(() => grid.Add(items[4], 1, 0));

			grid.Remove(items[2]);
			grid.Remove(new Point(2, 1));
			grid.Remove(0, 0);
			// Three removes leave 5 empty cells. A removed item is expected to get a null Parent
			// and Location (-1,-1), and removing an already empty cell is expected to throw.
			Assert.Equal(5, grid.EmptyGridCount);
			Assert.Equal((null, new Point(-1, -1)), (items[2].Parent, items[2].Location));
			Assert.Throws<NullReferenceException>(() => grid.Remove(0, 0));

			for (int i = 0; i < 5; i++) grid.Add(items[i]);
			// The five adds fill the five empty cells, so the sixth finds no room and throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => grid.Add(items[5]));
		}

		[Fact]
		public void GridFindsAdjacentItemsAndEnumeratesInRowOrder()
		{
			var grid = new Grid(3, 3);
			var items = Enumerable.Range(0, 9).Select(i => new Item { Name = "i" + i }).ToArray();
			foreach (var item in items) grid.Add(item);
			grid.Remove(items[8]);

			// Items i0 to i8 fill the 3 by 3 grid row by row, and then i8 is removed. Around i4
			// the neighbours come clockwise from the top-right and end at the top, with null for
			// the empty cell. The four-way list reads right, bottom, left, top.
			Assert.Equal(new[] { "i2", "i5", null, "i7", "i6", "i3", "i0", "i1" }, grid.GetAllAdjacentItems(items[4]).Select(i => i?.Name));
			Assert.Equal(new[] { "i5", "i7", "i3", "i1" }, grid.GetAdjacentNonDiagonalItem(items[4]).Select(i => i?.Name));
			// At the corner i0, cells outside the grid come back as null.
			Assert.Equal(new[] { null, "i1", "i4", "i3", null, null, null, null }, grid.GetAllAdjacentItems(items[0]).Select(i => i?.Name));
			Assert.Null(grid.GetAdjacentItem(items[2], GridItemLocation.Right));

			var enumerator = new GridEnumerator(grid);
			Assert.Throws<InvalidOperationException>(() => enumerator.Current);
			var names = new List<string>();
			while (enumerator.MoveNext()) names.Add(enumerator.Current.Name);
			// The enumerator is expected to walk the rows in order and skip the empty cell of i8.
			Assert.Equal(items.Take(8).Select(i => i.Name), names);
			enumerator.Reset();
			Assert.True(enumerator.MoveNext());
			Assert.Same(items[0], enumerator.Current);
		}
	}
}
