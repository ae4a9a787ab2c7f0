/*
 * Serializable pairing of an item, a text string and a foldout flag.
 */
using System;
using UnityEngine;

namespace LostInBardo
{
    [Serializable]
    public class ItemInteractiveAction
    {
        [SerializeField] public ItemInteractive GetIt;
        [SerializeField] public String SayIt;
        public Boolean Foldout = false;
    }
}
