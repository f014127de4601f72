/// <summary>
/// Relation that a pointer symbol stands for, given the part of speech of its source synset.
/// </summary>
public enum SynsetRelation
{
    Antonym,
    Hypernym,
    InstanceHypernym,
    Hyponym,
    InstanceHyponym,
    MemberHolonym,
    SubstanceHolonym,
    PartHolonym,
    MemberMeronym,
    SubstanceMeronym,
    PartMeronym,
    Attribute,
    DerivationallyRelated,
    TopicDomain,
    TopicDomainMember,
    RegionDomain,
    RegionDomainMember,
    UsageDomain,
    UsageDomainMember,
    DerivedFromAdjective,
    Entailment,
    Cause,
    AlsoSee,
    SimilarTo,
    ParticipleOfVerb,
    Pertainym,
    VerbGroup,
    None
}
