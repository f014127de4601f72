/// <summary>
/// Part of speech of a synset, read from its pos letter.
/// </summary>
public enum POS
{
    Noun,
    Verb,
    Adjective,
    Adverb,
    None
}
