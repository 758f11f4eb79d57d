/*
 * Lists unlocked cosmetics by id, each with the date it was unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CosmeticState
{
    public List<OwnedState> Owned;

    [Serializable]
    public class OwnedState
    {
        public string Id;
        public DateTime UnlockDate;
    }
}
