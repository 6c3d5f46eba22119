/*
 * Keeps the list of players in memory. The static constructor loads it once from players.xml in
 * the persistent data folder, and the file is rewritten whole after each update or delete. A load
 * failure, a missing players element or no player entries results in a single default player, so
 * the list never starts empty. Each player is a name plus a plane index, which PlaneController
 * clamps to its plane children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class PlayerManager
{
    public class Player : IEquatable<Player>
    {        
        public string name { get; private set; }
        public int plane { get; private set; }

        internal Player(string name, int plane)
        {
            this.name = name;
            this.plane = plane;
        }

        /// <summary>
        /// Shared static player; it is not added to the players list.
        /// </summary>
        public static Player Idle = new Player("idle", 0);

        public bool Equals(Player other)
        {
            if (other == null)
                return false;

            return name == other.name && plane == other.plane;
        }
    }

    static PlayerManager()
    {
        Debug.Log("loading players.xml");
        players = new List<Player>();

        try
        {
            var xmlDoc = new XmlDocument();
            // A null resolver keeps the loader from fetching any external resources referenced by
            // the file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Application.persistentDataPath + "/players.xml");

            var playersXml = xmlDoc.SelectSingleNode("//players");

            if (playersXml == null)
                throw new Exception("<players> not found!");

            var playerNodes = playersXml.SelectNodes("player");

            foreach (XmlNode playerNode in playerNodes)
            {
                // Missing values fall back to the name "Player" and plane 0.
                var name = playerNode.TryGetStrValue(".name", "Player");
                var plane = playerNode.TryGetIntValue(".plane", 0);

                players.Add(new Player(name, plane));
            }

            if (players.Count == 0)
                throw new Exception("no player found!");
        }
        catch
        {
            // Reached on any load error, and also when the players element or every player entry
            // is missing.
            players.Add(new Player("Player 1", 0));
        }
    }

    public static List<Player> players { get; private set; }

    /// <summary>
    /// An index inside the list replaces that entry, and any larger index appends once at the end:
    /// with 2 players, index 5 becomes entry 2. A negative index is ignored and nothing is saved.
    /// </summary>
    public static void UpdatePlayer(int index, string name, int plane)
    {
        if (index >= 0)
        {
            var newPlayer = new Player(name, plane);

            if (index < players.Count)
                players[index] = newPlayer;
            else
                players.Add(newPlayer);

            SavePlayers();
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored, and the last remaining player is never removed, so at
    /// least one entry always exists.
    /// </summary>
    public static void DeletePlayer(int index)
    {
        if (index >= 0 && index < players.Count && players.Count > 1)
        {
            players.RemoveAt(index);

            SavePlayers();
        }
    }

    /// <summary>
    /// Writes a version 1 players root with name and plane attributes per entry. Failures are only
    /// logged, and the in-memory list keeps its changes.
    /// </summary>
    private static void SavePlayers()
    {
        try
        {
            var xmlDoc = new XmlDocument();
            var xmlPlayers = xmlDoc.CreateElement("players");

            var attry = xmlDoc.CreateAttribute("version");
            attry.Value = "1";
            xmlPlayers.Attributes.Append(attry);

            xmlDoc.AppendChild(xmlPlayers);

            foreach (var p in players)
            {
                XmlNode xmlPlayer = xmlDoc.CreateElement("player");

                var attr = xmlDoc.CreateAttribute("name");
                attr.Value = p.name;
                xmlPlayer.Attributes.Append(attr);

                attr = xmlDoc.CreateAttribute("plane");
                attr.Value = p.plane.ToString();
                xmlPlayer.Attributes.Append(attr);

                xmlPlayers.AppendChild(xmlPlayer);
            }

            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            var path = Application.persistentDataPath + "/players.xml";
            xmlDoc.Save(path);
        }
        catch (Exception ex)
        {
            Debug.LogError("failed to save players: " + ex.Message);
        }
    }
}
