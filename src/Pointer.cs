/*
 * Links one synset to another through a pointer symbol and turns that symbol into a typed
 * relation. Pointer.Initialize runs from SynSet.Initialize after the source synset's part of
 * speech is set, because GetRelation reads it. The target is looked up by key in the WordNet
 * synset dictionary. As a result, that dictionary must be complete before any pointer is
 * initialized.
 */
using System;

/// <summary>
/// Class defines relations between synsets which are represented as semantic and lexical relations and pointer symbols.
/// </summary>
[Serializable]
public class Pointer
{
    /// <summary>
    /// Raw pointer symbol; its meaning depends on the source synset's part of speech, as decoded by
    /// GetRelation.
    /// </summary>
    public string symbol;
    /// <summary>
    /// Key of the target synset in WordNet.synset.
    /// </summary>
    public string synset;
    //  The number of the word or satellite in a synset >> are numbered left to right starting at 1!
    //  or a blank field, indicating the pointer applies to any/whole synset element
    public int source;
    //  The number of the word or satellite in synset2, or zero
    //  to indicate the pointer applies to any/whole synset element
    public int target;
    
    /// <summary>
    /// Stays at its default until Initialize runs, so relation queries on an uninitialized pointer
    /// see no meaningful value.
    /// </summary>
    public SynsetRelation SynSetRelation { get; private set; }
    public SynSet SourceSynSet { get; private set; }
    public SynSet TargetSynSet { get; private set; }

    /// <summary>
    /// Order matters: SourceSynSet must be assigned before GetRelation, which dereferences it for
    /// the part of speech.
    /// </summary>
    public void Initialize(SynSet sourceSynSet, WordNet wordNet)
    {
        SourceSynSet = sourceSynSet;
        // Dictionary indexing throws KeyNotFoundException when the key is absent, so an unknown
        // target aborts initialization of the whole synset.
        TargetSynSet = wordNet.synset[synset];
        SynSetRelation = GetRelation();
    }

    /// <summary>
    /// Two-level lookup: first the source part of speech, then the symbol. The same symbol can map
    /// differently per part of speech, and any symbol not listed for that part of speech yields
    /// None.
    /// </summary>
    private SynsetRelation GetRelation()
    {
        POS pos = SourceSynSet.PartOfSpeech;
        switch (pos)
        {
            case POS.Noun:
                switch (symbol)
                {
                    case "!":
                        return SynsetRelation.Antonym;
                    case "@":
                        return SynsetRelation.Hypernym;
                    case "@i":
                        return SynsetRelation.InstanceHypernym;
                    case "~":
                        return SynsetRelation.Hyponym;
                    case "~i":
                        return SynsetRelation.InstanceHyponym;
                    case "#m":
                        return SynsetRelation.MemberHolonym;
                    case "#s":
                        return SynsetRelation.SubstanceHolonym;
                    case "#p":
                        return SynsetRelation.PartHolonym;
                    case "%m":
                        return SynsetRelation.MemberMeronym;
                    case "%s":
                        return SynsetRelation.SubstanceMeronym;
                    case "%p":
                        return SynsetRelation.PartMeronym;
                    case "=":
                        return SynsetRelation.Attribute;
                    case "+":
                        return SynsetRelation.DerivationallyRelated;
                    case ";c":
                        return SynsetRelation.TopicDomain;
                    case "-c":
                        return SynsetRelation.TopicDomainMember;
                    case ";r":
                        return SynsetRelation.RegionDomain;
                    case "-r":
                        return SynsetRelation.RegionDomainMember;
                    case ";u":
                        return SynsetRelation.UsageDomain;
                    case "-u":
                        return SynsetRelation.UsageDomainMember;
                    // Backslash is DerivedFromAdjective here and for adverbs, but Pertainym for
                    // adjectives.
                    case "\\":
                        return SynsetRelation.DerivedFromAdjective;
                    default:
                        return SynsetRelation.None;
                }
            case POS.Verb:
                switch (symbol)
                {
                    case "!":
                        return SynsetRelation.Antonym;
                    case "@":
                        return SynsetRelation.Hypernym;
                    case "~":
                        return SynsetRelation.Hyponym;
                    case "*":
                        return SynsetRelation.Entailment;
                    case ">":
                        return SynsetRelation.Cause;
                    case "^":
                        return SynsetRelation.AlsoSee;
                    case "$":
                        return SynsetRelation.VerbGroup;
                    case "+":
                        return SynsetRelation.DerivationallyRelated;
                    case ";c":
                        return SynsetRelation.TopicDomain;
                    case ";r":
                        return SynsetRelation.RegionDomain;
                    case ";u":
                        return SynsetRelation.UsageDomain;
                    default:
                        return SynsetRelation.None;
                }
            case POS.Adjective:
                switch (symbol)
                {
                    case "!":
                        return SynsetRelation.Antonym;
                    case "&":
                        return SynsetRelation.SimilarTo;
                    case "<":
                        return SynsetRelation.ParticipleOfVerb;
                    // Same symbol as the noun and adverb backslash case, decoded as Pertainym for
                    // adjectives.
                    case "\\":
                        return SynsetRelation.Pertainym;
                    case "=":
                        return SynsetRelation.Attribute;
                    case "^":
                        return SynsetRelation.AlsoSee;
                    case ";c":
                        return SynsetRelation.TopicDomain;
                    case ";r":
                        return SynsetRelation.RegionDomain;
                    case ";u":
                        return SynsetRelation.UsageDomain;
                    case "+":
                        return SynsetRelation.DerivationallyRelated;
                    default:
                        return SynsetRelation.None;
                }
            case POS.Adverb:
                switch (symbol)
                {
                    case "!":
                        return SynsetRelation.Antonym;
                    case "\\":
                        return SynsetRelation.DerivedFromAdjective;
                    case ";c":
                        return SynsetRelation.TopicDomain;
                    case ";r":
                        return SynsetRelation.RegionDomain;
                    case ";u":
                        return SynsetRelation.UsageDomain;
                    case "+":
                        return SynsetRelation.DerivationallyRelated;
                    default:
                        return SynsetRelation.None;
                }
        }

        // Reached for POS.None, i.e. a synset whose pos string GetPos did not recognise.
        return SynsetRelation.None;
    }
}
