using System.IO;

using Decal.Adapter;
using Decal.Adapter.Wrappers;
using Xunit;

namespace AKA.Tests
{
    public class AKATests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own empty
        /// temporary folder as the plugin's path and starts with no saved aliases.
        /// </summary>
        string path = Directory.CreateTempSubdirectory().FullName;
        CoreManager core;

        /// <summary>
        /// Calling Start again with the same path makes a fresh core whose plugin reads whatever
        /// the previous one saved in that folder.
        /// </summary>
        void Start()
        {
            core = new CoreManager();
            core.Load(typeof(AKA).Assembly, path);
        }

        ListWrapper List
        {
            get { return (ListWrapper)core.Controls["lstAliases"]; }
        }

        [Fact]
        public void StartShowsVersionAndNoAliases()
        {
            Start();
            Assert.Equal("AKA Version " + typeof(AKA).Assembly.GetName().Version.ToString(4), ((StaticWrapper)core.Controls["lblVersion"]).Text);
            Assert.Equal(0, List.RowCount);
        }

        [Fact]
        public void AkaAloneShowsUsage()
        {
            Start();
            core.Type("@aka");
            Assert.Equal(new string[] { "<AKA> Use '/aka <alias> <real name>', or '/aka <alias>' with a player selected to create an alias." }, core.Actions.ChatWindow);
            Assert.Empty(core.Actions.ChatParser);
        }

        [Fact]
        public void CreateRefusesSameAliasForSamePlayer()
        {
            Start();
            core.Type("/aka bob Robert Smith");
            // The command word, the alias and the player name are matched ignoring case, so this
            // second line is refused, while the third adds a second row because Jim is another
            // player.
            core.Type("/ALIAS BOB robert smith");
            core.Type("@Alias bob Jim");
            Assert.Equal(new string[] { "<AKA> Alias 'bob' created for 'Robert Smith'", "<AKA> You already have that alias for that player.", "<AKA> Alias 'bob' created for 'Jim'" }, core.Actions.ChatWindow);
            Assert.Equal(2, List.RowCount);
            // Indexing is List[row][column][slot], and column 2 keeps the name as it was first
            // typed.
            Assert.Equal("Robert Smith", List[0][2][0]);
            Assert.Empty(core.Actions.ChatParser);
        }

        [Fact]
        public void CreateFromSelectionNeedsAPlayer()
        {
            Start();
            // CurrentSelection starts at 0, which gives the first message, a Monster gives the
            // refusal, and only the Player finally gets the alias.
            core.Type("/aka bob");
            core.Actions.CurrentSelection = core.WorldFilter.Add(new WorldObject { Name = "Drudge", ObjectClass = ObjectClass.Monster });
            core.Type("/aka bob");
            core.Actions.CurrentSelection = core.WorldFilter.Add(new WorldObject { Name = "Robert", ObjectClass = ObjectClass.Player });
            core.Type("/aka bob");
            Assert.Equal(new string[] { "<AKA> Select a player and type the command again to set an alias", "<AKA> You can't set an alias for that!", "<AKA> Alias 'bob' created for 'Robert'" }, core.Actions.ChatWindow);
            Assert.Equal(1, List.RowCount);
        }

        [Fact]
        public void TellGoesToEachPlayerOfTheAlias()
        {
            Start();
            core.Type("/aka bob Robert");
            core.Type("/aka bob Jim");
            // The text after the comma loses its leading space and is sent once per player of the
            // alias as a /tell, while the unknown alias tom and the '@tell bob hi' line go through
            // unchanged.
            core.Type("/t bob, hi there");
            core.Type("/tell tom, hi");
            core.Type("@tell bob hi");
            Assert.Equal(new string[] { "/tell Robert,hi there", "/tell Jim,hi there", "/tell tom, hi", "@tell bob hi" }, core.Actions.ChatParser);
        }

        [Fact]
        public void ClickOnTheXRemovesThatAlias()
        {
            Start();
            core.Type("/aka bob Robert");
            core.Type("/aka tom Thomas");
            // Only a click in column 0, the X, deletes the row, and once bob is gone its /t line
            // is passed on without being expanded.
            List.Click(0, 1);
            Assert.Equal(2, List.RowCount);
            List.Click(0, 0);
            Assert.Equal(1, List.RowCount);
            Assert.Equal("tom", List[0][1][0]);
            core.Type("/t bob, hi");
            core.Type("/t tom, hi");
            Assert.Equal(new string[] { "/t bob, hi", "/tell Thomas,hi" }, core.Actions.ChatParser);
        }

        [Fact]
        public void LogoutSavesAliasesForTheNextStart()
        {
            Start();
            core.Type("/aka bob Robert");
            core.Unload();
            Assert.True(File.Exists(Path.Combine(path, "Aliases.xml")));
            Start();
            Assert.Equal(1, List.RowCount);
            // The reloaded row is checked slot by slot: a fixed value in column 0's second slot,
            // then the alias and the player name.
            Assert.Equal(0x060011F8, List[0][0][1]);
            Assert.Equal("bob", List[0][1][0]);
            Assert.Equal("Robert", List[0][2][0]);
        }
    }
}
