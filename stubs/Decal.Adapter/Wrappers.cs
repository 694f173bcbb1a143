// Stand-in for Decal: replaces Decal.Adapter.Wrappers, the wrappers around the game client (chat window,
// chat parser, selection, objects in the world) and around the controls of a plugin's view.
using System;
using System.Collections.Generic;

namespace Decal.Adapter.Wrappers
{
    public class PluginHost
    {
        public HooksWrapper Actions;
    }

    public class HooksWrapper
    {
        public readonly List<string> ChatWindow = new List<string>();
        public readonly List<string> ChatParser = new List<string>();
        /// <summary>
        /// Only the text is recorded and the color argument is ignored here, unlike Decal's
        /// AddChatText, which shows the text in the game's chat window in that color.
        /// </summary>
        public int CurrentSelection;

        public void AddChatText(string text, int color)
        {
            ChatWindow.Add(text);
        }

        public void InvokeChatParser(string text)
        {
            ChatParser.Add(text);
        }
    }

    public enum ObjectClass
    {
        Monster,
        Npc,
        Player
    }

    public class WorldObject
    {
        public string Name;
        public ObjectClass ObjectClass;
    }

    public class WorldFilter
    {
        List<WorldObject> objects = new List<WorldObject>();

        /// <summary>
        /// Ids in this stub are one-based positions in the order objects were added, as returned by
        /// Add, whereas Decal's WorldFilter looks objects up by the game's own object id.
        /// </summary>
        public WorldObject this[int id]
        {
            get { return objects[id - 1]; }
        }

        public int Add(WorldObject worldObject)
        {
            objects.Add(worldObject);
            return objects.Count;
        }
    }

    public class ListRow
    {
        object[][] columns;

        public ListRow(int columnCount)
        {
            columns = new object[columnCount][];
            for (int i = 0; i < columnCount; i++)
            {
                columns[i] = new object[2];
            }
        }

        public object[] this[int column]
        {
            get { return columns[column]; }
        }
    }

    public class ListWrapper
    {
        int columnCount;
        List<ListRow> rows = new List<ListRow>();

        public event EventHandler<ListSelectEventArgs> Selected;

        public ListWrapper(int columnCount)
        {
            this.columnCount = columnCount;
        }

        public int RowCount
        {
            get { return rows.Count; }
        }

        public ListRow this[int row]
        {
            get { return rows[row]; }
        }

        public ListRow Add()
        {
            ListRow row = new ListRow(columnCount);
            rows.Add(row);
            return row;
        }

        public void Delete(int row)
        {
            rows.RemoveAt(row);
        }

        public void Click(int row, int column)
        {
            if (Selected != null)
            {
                Selected(this, new ListSelectEventArgs { Row = row, Column = column });
            }
        }
    }

    public class StaticWrapper
    {
        public string Text;
    }
}
