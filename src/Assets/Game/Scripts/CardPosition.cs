/*
 * Pairs a card with the deck and card indexes it sits at; Json.NET serializes only these three
 * opt-in fields.
 */
using UnityEngine;

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class CardPosition
{
    [Newtonsoft.Json.JsonProperty]
    public int deckIndex;
    [Newtonsoft.Json.JsonProperty]
    public int cardIndex;
    [Newtonsoft.Json.JsonProperty]
    public CardBase card;
}
