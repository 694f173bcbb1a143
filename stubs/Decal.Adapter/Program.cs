// Stand-in for the game client: a console that loads a plugin as Decal does and prints its view, then
// reads standard input as the chat bar; lines starting with a colon select objects and click the view.
using System;
using System.IO;
using System.Reflection;

using Decal.Adapter.Wrappers;

namespace Decal.Adapter
{
    class Program
    {
        static CoreManager core = new CoreManager();

        static void Main(string[] args)
        {
            string dll = Path.GetFullPath(args[0]);
            core.Load(Assembly.LoadFrom(dll), Path.GetDirectoryName(dll));
            PrintView();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', 3);
                if (line.Equals(":select none"))
                {
                    core.Actions.CurrentSelection = 0;
                }
                else if (words[0].Equals(":select"))
                {
                    ObjectClass objectClass = (ObjectClass)Enum.Parse(typeof(ObjectClass), words[1], true);
                    core.Actions.CurrentSelection = core.WorldFilter.Add(new WorldObject { Name = words[2], ObjectClass = objectClass });
                }
                else if (words[0].Equals(":click"))
                {
                    ((ListWrapper)core.Controls["lstAliases"]).Click(int.Parse(words[1]), int.Parse(words[2]));
                }
                else if (line.Equals(":view"))
                {
                    PrintView();
                }
                else
                {
                    core.Type(line);
                }
                Print();
            }
            core.Unload(); //the logout
            Print();
        }

        static void Print()
        {
            foreach (string text in core.Actions.ChatWindow)
            {
                Console.WriteLine("[chat] " + text);
            }
            foreach (string text in core.Actions.ChatParser)
            {
                Console.WriteLine("[game] " + text);
            }
            core.Actions.ChatWindow.Clear();
            core.Actions.ChatParser.Clear();
        }

        static void PrintView()
        {
            Console.WriteLine(((StaticWrapper)core.Controls["lblVersion"]).Text);
            ListWrapper list = (ListWrapper)core.Controls["lstAliases"];
            for (int row = 0; row < list.RowCount; row++)
            {
                Console.WriteLine(row + ": 0x" + ((int)list[row][0][1]).ToString("X8") + " | " + list[row][1][0] + " | " + list[row][2][0]);
            }
        }
    }
}
