/*
 * Tests a JSON-backed WordNet: resolving pointers into relations, printing relations to the
 * console, scoring similarity, checking hyponymy and drawing random words. Every test reads the
 * shared static Data or Lexicon instances, and inline JSON cases go through the same Load helper.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class WordNetTests
{
    /// <summary>
    /// Load deserializes and then calls Initialize, which resolves each pointer's TargetSynSet and
    /// relation, so a WordNet used before that call has unresolved pointers.
    /// </summary>
    private static WordNet Load(string json)
    {
        var wordNet = JsonConvert.DeserializeObject<WordNet>(json);
        wordNet.Initialize();
        return wordNet;
    }

    /// <summary>
    /// Data is read once from the Resources text asset "wordnet" and shared by every test.
    /// </summary>
    private static readonly WordNet Data = Load(Resources.Load<TextAsset>("wordnet").text);
    private static readonly WordNetBehaviour Lexicon = new WordNetBehaviour();

    [Fact]
    public void LoadsAndResolvesEveryPointerToItsRelation()
    {
        var pointers = Data.synset.Values.SelectMany(x => x.pointer).ToList();
        // Every pointer's resolved target must be the very instance stored under its synset id.
        Assert.All(pointers, x => Assert.Same(Data.synset[x.synset], x.TargetSynSet));
        var dog = Data.synset["n02086723"];
        Assert.Equal(SynsetRelation.Hypernym, dog.pointer.First(x => x.symbol == "@").SynSetRelation);
        Assert.Equal(SynsetRelation.Hyponym, Data.synset["n02085998"].pointer.First(x => x.TargetSynSet == dog).SynSetRelation);
        Assert.Contains(pointers, x => x.SynSetRelation == SynsetRelation.PartMeronym);
        Assert.Contains(pointers, x => x.SynSetRelation == SynsetRelation.MemberHolonym);
        Assert.Equal("canine", dog.Hypernym().word[0]);
        var root = Data.synset["n00001740"];
        // The top synset's Hypernym returns the synset itself.
        Assert.Same(root, root.Hypernym());
        // A pointer to an id missing from the synset map makes Load throw KeyNotFoundException.
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() =>
            Load("{'synset':{'n1':{'pos':'n','pointer':[{'symbol':'@','synset':'n2'}]}}}"));
    }

    [Fact]
    public void BackslashMapsByPartOfSpeech()
    {
        // The backslash symbol's relation depends on the source synset's pos: n and r give
        // DerivedFromAdjective, s gives Pertainym, and v or any other pos give None. An unmapped
        // symbol such as "?" gives None, while "*" on a verb gives Entailment.
        var wordNet = Load(@"{'synset':{
            'n':{'pos':'n','pointer':[{'symbol':'\\','synset':'v'},{'symbol':'?','synset':'v'}]},
            'v':{'pos':'v','pointer':[{'symbol':'\\','synset':'s'},{'symbol':'*','synset':'s'}]},
            's':{'pos':'s','pointer':[{'symbol':'\\','synset':'r'}]},
            'r':{'pos':'r','pointer':[{'symbol':'\\','synset':'x'}]},
            'x':{'pos':'x','pointer':[{'symbol':'\\','synset':'n'}]}}}");
        SynsetRelation Relation(string id, int index = 0) => wordNet.synset[id].pointer[index].SynSetRelation;
        Assert.Equal(SynsetRelation.DerivedFromAdjective, Relation("n"));
        Assert.Equal(SynsetRelation.None, Relation("n", 1));
        Assert.Equal(SynsetRelation.None, Relation("v"));
        Assert.Equal(SynsetRelation.Entailment, Relation("v", 1));
        Assert.Equal(SynsetRelation.Pertainym, Relation("s"));
        Assert.Equal(SynsetRelation.DerivedFromAdjective, Relation("r"));
        Assert.Equal(SynsetRelation.None, Relation("x"));
        Assert.Equal(SynsetRelation.Pertainym, Data.synset["a02893192"].pointer.Single(x => x.symbol == "\\").SynSetRelation);
    }

    [Fact]
    public void PrintRelationsWritesAWordAWholeSynsetOrItsWordList()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Console output is captured and restored in finally, so a throwing PrintRelations leaves
        // no redirection behind for later tests.
        Console.SetOut(output);
        try
        {
            Data.synset["n01323721"].PrintRelations(Data.synset["n01323721"].pointer.Single(x => x.symbol == "!"));
            Data.synset["n03486255"].PrintRelations(Data.synset["n03486255"].pointer[0]);
            Data.synset["n02086723"].PrintRelations(Data.synset["n02086723"].pointer[0]);
        }
        finally
        {
            Console.SetOut(console);
        }

        // A one-word target prints inline as "Relation : word". A multi-word synset prints "{",
        // one word per line, then "}", and blank lines are dropped by RemoveEmptyEntries.
        Assert.Equal(new[] { "Antonym : female", "Hypernym : hand_tool", "Hypernym : {", "canine", "canid", "}" },
            output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void SimilarityIsWuPalmerOnTheBestPair()
    {
        Assert.Equal(1f, Lexicon.Similarity("dog", "dog", POS.Noun, out var same));
        Assert.Equal("dog", same.word[0]);
        Assert.Equal(1f, Lexicon.Similarity("dog", "domestic_dog", POS.Noun, out _));
        var cat = Lexicon.Similarity("dog", "cat", POS.Noun, out var carnivore);
        // The expected score is 2·12/(14+14) = 24/28 ≈ 0.85714, compared to five decimal places.
        // The out parameter receives the shared ancestor, carnivore.
        Assert.Equal(2f * 12 / (14 + 14), cat, 5);
        Assert.Equal("carnivore", carnivore.word[0]);
        var hammer = Lexicon.Similarity("dog", "hammer", POS.Noun, out var whole);
        Assert.Equal("whole", whole.word[0]);
        Assert.True(cat > hammer);
        // An unknown word scores 0 and leaves the ancestor null. So does a word queried under a
        // part of speech it lacks.
        Assert.Equal(0f, Lexicon.Similarity("dog", "unicorn", POS.Noun, out var none));
        Assert.Null(none);
        Assert.Equal(0f, Lexicon.Similarity("feline", "feline", POS.Verb, out _));
    }

    [Fact]
    public void IsHyponymOfFollowsTheHypernymChain()
    {
        Lexicon.Similarity("dog", "dog", POS.Noun, out var dog);
        Lexicon.Similarity("animal", "animal", POS.Noun, out var animal);
        Lexicon.Similarity("tool", "tool", POS.Noun, out var tool);
        Assert.True(Lexicon.IsHyponymOf(dog, animal));
        // IsHyponymOf counts a synset as a hyponym of itself and is not symmetric.
        Assert.True(Lexicon.IsHyponymOf(dog, dog));
        Assert.False(Lexicon.IsHyponymOf(animal, dog));
        Assert.False(Lexicon.IsHyponymOf(dog, tool));
    }

    [Fact]
    public void GetRandomWordDrawsLemmasOfThatPartOfSpeech()
    {
        var nouns = Enumerable.Range(0, 300).Select(_ => Lexicon.GetRandomWord(POS.Noun)).ToList();
        // Drawn nouns must appear as lemma keys prefixed "n.". More than 30 distinct results out
        // of 300 draws shows the draws are not stuck on one word.
        Assert.All(nouns, x => Assert.Contains("n." + x, Data.lemma.Keys));
        Assert.True(nouns.Distinct().Count() > 30);
        Assert.Equal("hammer", Lexicon.GetRandomWord(POS.Verb));
    }
}
