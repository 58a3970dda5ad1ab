/*
 * Holds what Init reads from one tile XML: the document, its path, cover, game, type, label,
 * event, timestamp and start count. SetType and SetGame use Enum.Parse, which is case-sensitive
 * and throws on unknown names.
 */
using System;
using System.Xml;
using UnityEngine;

public class GameTile
{
    // Tile Properties
    public XmlDocument tileXDoc;
    public Texture2D image;
    public string imageName;
    public enum Type { Editor, Content }
    public Type type;
    public enum Game { TrainingGarage, DorriBex, StoryCreator }
    public Game game;
    public string label = string.Empty;
    public int timestamp;

    public string tileXDName = string.Empty;
    public string eventToLaunch = string.Empty;
    public int startsCount;

    public void SetType(string type)
    {
        this.type = (Type)Enum.Parse(typeof(Type), type);
    }

    public Game GetGame()
    {
        return game;
    }

    public void SetGame(string game)
    {
        this.game = (Game)Enum.Parse(typeof(Game), game);
    }

    private void SetGameTile(Game game, Type type, string name, Texture2D image, string timestamp)
    {
    }
}
