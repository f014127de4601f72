/*
 * Holds one link to another entity: the shared vector line, this side's endpoint index in it, the
 * link strength, the least common synset and the word.
 */
using System;
using Vectrosity;

[Serializable]
public class Connection
{
    public VectorLine ConnectionLine;
    public int PointIndexInLine;
    public float Strength;
    public SynSet LeastCommonSynSet;
    public string ConnectionWord;

    public Connection(VectorLine line, int pointIndexInLine, float strength, SynSet leastCommonSynSet, string connectionWord)
    {
        ConnectionLine = line;
        PointIndexInLine = pointIndexInLine;
        Strength = strength;
        LeastCommonSynSet = leastCommonSynSet;
        ConnectionWord = connectionWord;
    }
}
