/*
 * Lets the user give players nicknames and turns a tell addressed to a nickname into one tell per
 * player mapped to it. Startup reads the saved list from Aliases.xml in the plugin folder into an
 * Aliases object and shows each entry as a row of a three-column list. Typed commands are
 * intercepted to create aliases or expand tells. Clicking a row's delete icon removes the entry
 * from both the object and the list. Shutdown unhooks the handler and writes the object back to
 * the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using Decal.Adapter;
using Decal.Adapter.Wrappers;

namespace AKA
{
    [FriendlyName("AKA")]
    [View("AKA.View.xml")]
    [WireUpControlEvents]
    public class AKA : PluginBase
    {

        #region Vars/GUI Control
        /// <summary>
        /// In-memory store that Save serializes; it stays null until Startup runs.
        /// </summary>
        Aliases aliases;

        string configFile;
        /// <summary>
        /// Created in Startup and reused by Save, so Save depends on Startup having run first.
        /// </summary>
        XmlSerializer xml;

        [ControlReference("lstAliases")]
        ListWrapper lstAliases;

        [ControlReference("lblVersion")]
        StaticWrapper lblVersion;

        #endregion

        protected override void Startup()
        {
            configFile = System.IO.Path.Combine(this.Path, "Aliases.xml");
            xml = new XmlSerializer(typeof(Aliases));
            if (File.Exists(configFile))
            {
                TextReader tr = new StreamReader(configFile);
                aliases = (Aliases)xml.Deserialize(tr);
                tr.Close();

                // Each row holds the icon in column 0, the alias in column 1 and the real name in
                // column 2; OnListSelected reads columns 1 and 2 back to find the entry to remove.
                foreach (Alias a in aliases.List)
                {
                    ListRow lr = lstAliases.Add();
                    lr[0][1] = 0x060011F8; //the X for deleting
                    lr[1][0] = a.alias;
                    lr[2][0] = a.real;
                }
            }
            else
            {
                // With no file yet, the list starts empty and the file is first written by Save.
                aliases = new Aliases();
            }
            // ToString(4) shows all four version parts, e.g. 1.2.0.0.
            lblVersion.Text = "AKA Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(4);

            Core.CommandLineText += new EventHandler<ChatParserInterceptEventArgs>(OnCommandLineText);
        }

        protected override void Shutdown()
        {
            Core.CommandLineText -= new EventHandler<ChatParserInterceptEventArgs>(OnCommandLineText);
            Save();
        }

        /// <summary>
        /// Overwrites the file with the current list; a failure is reported in chat rather than
        /// thrown, so Shutdown still finishes.
        /// </summary>
        private void Save() //saving to file
        {
            try
            {
                TextWriter tw = new StreamWriter(System.IO.Path.Combine(this.Path, "Aliases.xml"));
                xml.Serialize(tw, aliases);
                tw.Close();
            }
            catch (Exception e)
            {
                Host.Actions.AddChatText("<AKA> Error: " + e.Message + "," + e.StackTrace, 1);
            }
        }
        /// <summary>
        /// Updates the object and the list together, using the same column layout as Startup.
        /// </summary>
        private void AddAlias(string alias, string real)
        {
            //save to obj
            aliases.AddAlias(alias, real);

            //add to gui
            ListRow lr = lstAliases.Add();
            lr[0][1] = 0x060011F8; //the X
            lr[1][0] = alias;
            lr[2][0] = real;
        }
        
        private void OnCommandLineText(object sender, ChatParserInterceptEventArgs e)
        {
            // Case-insensitive match on a bare /aka or @aka, or on /aka, @aka, /alias or @alias
            // followed by a space; anything else falls through to the tell check.
            if (e.Text.ToLower().Equals("/aka") || e.Text.ToLower().Equals("@aka") || e.Text.ToLower().StartsWith("/aka ") || e.Text.ToLower().StartsWith("@aka ") || e.Text.ToLower().StartsWith("/alias ") || e.Text.ToLower().StartsWith("@alias "))
            {
                // Eat keeps the command from reaching the game's own chat parser.
                e.Eat = true;

                // Only the bare "/aka" or "@aka" has length 4, so this prints usage help.
                if (e.Text.Length.Equals(4))
                {
                    Host.Actions.AddChatText("<AKA> Use '/aka <alias> <real name>', or '/aka <alias>' with a player selected to create an alias.", 0);
                    return;
                }

                string aka;
                // Strips the prefix by its length: "/aka " is 5 characters and "/alias " is 7, so
                // "/alias bob Robert Smith" leaves "bob Robert Smith".
                if (e.Text.Remove(0, 1).ToLower().StartsWith("aka"))
                {
                    aka = e.Text.Remove(0, 5).Trim();
                }
                else
                {
                    aka = e.Text.Remove(0, 7).Trim();
                }

                string alias;
                string real;
                // The first word becomes the alias and the trimmed rest the real name: "bob Robert
                // Smith" gives "bob" and "Robert Smith".
                if (aka.Contains(" "))
                {
                    alias = aka.Remove(aka.IndexOf(' '));
                    real = aka.Remove(0, aka.IndexOf(' ')).Trim();
                }
                else
                {
                    // With a single word, the real name comes from the current selection, where 0
                    // means nothing is selected.
                    if (Host.Actions.CurrentSelection.Equals(0))
                    {
                        Host.Actions.AddChatText("<AKA> Select a player and type the command again to set an alias", 0);
                        return;
                    }

                    if (!Core.WorldFilter[Host.Actions.CurrentSelection].ObjectClass.Equals(ObjectClass.Player))
                    {
                        Host.Actions.AddChatText("<AKA> You can't set an alias for that!", 0);
                        return;
                    }

                    alias = aka;
                    real = Core.WorldFilter[Host.Actions.CurrentSelection].Name;
                }
                
                // The duplicate check ignores case on both fields, but the same alias for a
                // different player is accepted, so one alias can map to several names.
                foreach (Alias a in aliases.List)
                {
                    if (a.alias.ToLower().Equals(alias.ToLower()) && a.real.ToLower().Equals(real.ToLower()))
                    {
                        Host.Actions.AddChatText("<AKA> You already have that alias for that player.", 0);
                        return;
                    }
                }

                Host.Actions.AddChatText("<AKA> Alias '" + alias + "' created for '" + real + "'", 0);
                AddAlias(alias, real);

            }
            else if (e.Text.StartsWith("/tell ") || e.Text.StartsWith("@tell ") || e.Text.StartsWith("/t ") || e.Text.StartsWith("@t "))
            {
                // A tell with no comma is left to the game untouched.
                if(!e.Text.Contains(","))
                {
                    return;
                }

                // The alias is the text between the first space and the first comma: "/t bob, hi
                // there" gives "bob" and the message "hi there".
                string alias = e.Text.Remove(e.Text.IndexOf(",")).Remove(0, e.Text.IndexOf(" ")).Trim();
                string message = e.Text.Remove(0, e.Text.IndexOf(",")+1).Trim();
                int tellsSent = 0;
            
                foreach (Alias a in aliases.List)
                {
                    // Matching here is case-sensitive, unlike the duplicate check, and every match
                    // sends its own tell.
                    if (a.alias.Equals(alias))
                    {
                        tellsSent++;
                        Host.Actions.InvokeChatParser("/tell " + a.real + "," + message);
                        
                    }
                }
                // The typed tell is eaten only if some alias matched; otherwise it goes on as an
                // ordinary tell to that name.
                if (tellsSent > 0)
                {
                    e.Eat = true;
                }
            }
   
        }

        #region GUI


        #region Remove Alias from list
        [ControlEvent("lstAliases", "Selected")]
        void OnListSelected(object sender, ListSelectEventArgs e)
        {
            try
            {
                // Only clicks on column 0, the delete icon, act; other columns are ignored.
                if (e.Column.Equals(0)) //the x
                {
                    // The row's text is read before the row is deleted, because it is the only key
                    // used to find the stored entry.
                    aliases.RemoveAlias((string)lstAliases[e.Row][1][0], (string)lstAliases[e.Row][2][0]);
                    lstAliases.Delete(e.Row);
                }
            }
            catch (Exception ex)
            {
                Host.Actions.AddChatText("<AKA> Error: " + ex.Message + "," + ex.StackTrace, 0);
            }
        }
        #endregion

        #endregion


        #region OO-AKA

        /// <summary>
        /// Serializes as an "aliases" root element.
        /// </summary>
        [XmlRootAttribute("aliases")]
        public class Aliases
        {
            List<Alias> aliases;

            public Aliases()
            {
                this.aliases = new List<Alias>();
            }

            public void AddAlias(string alias, string real)
            {
                aliases.Add(new Alias(alias, real));
            }

            /// <summary>
            /// Removes every entry equal to both strings, case-sensitively; matches are collected
            /// first because removing from a list during its own foreach throws.
            /// </summary>
            public void RemoveAlias(string alias, string real)
            {
                List<Alias> remove = new List<Alias>();
                foreach (Alias a in aliases)
                {
                    if (a.alias.Equals(alias) && a.real.Equals(real))
                    {
                        remove.Add(a);
                    }
                }
                foreach (Alias a in remove)
                {
                    aliases.Remove(a);
                }



            }

            /// <summary>
            /// The serialized form: each entry becomes an "alias" element. The getter returns a new
            /// array; the setter replaces the whole contents and ignores null.
            /// </summary>
            [XmlElement("alias")]
            public Alias[] List
            {
                get
                {
                    Alias[] aka = new Alias[aliases.Count];
                    for (int i = 0; i < aliases.Count; i++)
                    {
                        aka[i] = aliases[i];
                    }
                    return aka;
                }
                set
                {
                    if (value == null) return;
                    aliases.Clear();
                    foreach (Alias aka in value)
                    {
                        aliases.Add(aka);
                    }
                }
            }
        }

        public class Alias
        {
            [XmlAttribute("alias")]
            public string alias;
            [XmlAttribute("real")]
            public string real;

            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to rebuild entries when
            /// loading.
            /// </summary>
            public Alias()
            {
            }

            public Alias(string alias, string real)
            {
                this.alias = alias;
                this.real = real;
            }
        }

        #endregion

    }
}
