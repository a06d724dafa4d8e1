/*
 * Runs Database against the bindings.json shipped beside the built assembly, checking how plot
 * actions map to engine actions, how player inputs are matched to available player actions, and
 * how Update offers and withdraws choices. xUnit builds a new class instance for each test, so
 * each test starts with a fresh Database whose offered list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Medium;
using Xunit;

namespace ExperienceManager.Tests
{
    public class DatabaseTests
    {
        readonly Database database = new Database();

        [Fact]
        public void APlotActionGivesTheEngineActionsOfItsOperator()
        {
            // The operator for sit yields a walk and then the sit itself; primary 1 means the
            // second engine action, Sit, is the one that commits the sequence.
            Sequence sequence = database.Get("sit(Bob, 'Home.Chair')");

            Assert.Equal("sit(Bob, 'Home.Chair')", sequence.ToString());
            Assert.Equal(1, sequence.primary);
            Assert.Equal(new[] { "WalkTo(Bob,'Home.Chair')", "Sit(Bob,'Home.Chair')" }, sequence.Next().Select(z => z.action));
            // Next hands out the actions only once, so a second call gives null.
            Assert.Null(sequence.Next());
            Assert.Null(database.Get("dance(Bob)"));
        }

        [Fact]
        public void AnEngineActionMayTakeNoArguments()
        {
            var sequencer = new Sequencer();
            // An engine action with an empty argument index list is written with empty brackets,
            // and with only one action the primary index is 0.
            sequencer.Add(new Operator { name = "clap", actions = new List<Action> { new Action("Clap", new List<int>(), true) } });

            Assert.Equal(new[] { "Clap()" }, sequencer.Fetch("clap(Bob)", out int primary));
            Assert.Equal(0, primary);
        }

        [Fact]
        public void AnInputChoosesAnAvailablePlayerActionOrGoesBackToTheEngine()
        {
            var players = new List<string> { "take(Player, Sword)", "sit(Player, 'Home.Chair')" };

            Assert.Equal("take(Player, Sword)", database.Get("input take(Sword)", players).ToString());
            // Choice drops the first argument and quotes on both sides, so sit(Player,
            // 'Home.Chair') becomes sit(Home.Chair), which equals the input text after its first
            // space.
            Assert.Equal("sit(Player, 'Home.Chair')", database.Get("input sit(Home.Chair)", players).ToString());

            // An input with brackets that matches no player action goes back as a one-action
            // sequence holding the text after the first space.
            Sequence free = database.Get("input go(Home.Door)", players);
            Assert.Equal("input go(Home.Door)", free.ToString());
            Assert.Equal(0, free.primary);
            Assert.Equal(new[] { "go(Home.Door)" }, free.Next().Select(z => z.action));

            // Input without an opening bracket is no action at all and gives null.
            Assert.Null(database.Get("input Key Inventory", players));
        }

        [Fact]
        public void UpdateOffersTheNewChoicesAndWithdrawsTheGoneOnes()
        {
            Assert.Equal(new[] { "EnableIcon(take(Sword))" }, database.Update(new List<string> { "take(Player, Sword)" }));
            // New choices come before withdrawn ones because Update concatenates the enable list
            // first.
            Assert.Equal(new[] { "EnableIcon(draw(Sword))", "DisableIcon(take(Sword))" }, database.Update(new List<string> { "draw(Player, Sword)" }));
            Assert.Empty(database.Update(new List<string> { "draw(Player, Sword)" }));

            // Initialize empties the offered list, so the same choice is offered again.
            database.Initialize(null);
            Assert.Equal(new[] { "EnableIcon(draw(Sword))" }, database.Update(new List<string> { "draw(Player, Sword)" }));
        }
    }
}
