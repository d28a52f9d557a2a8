/*
 * Shows the story message for the stage index stored in PlayerPrefs under CurrentIndex, types it
 * out letter by letter, and marks it seen in the repository. When no item matches, or the item is
 * not a message, Start confirms at once by raising OnStoryConfirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    public class StorySplash : MonoBehaviour
    {
        public event EventHandler OnStoryConfirmed;

        public Text ContentHolder; 
        
        private StoryDataRepository _repository;

        // Use this for initialization
        private void Start()
        {
            _repository = new StoryDataRepository();
            var item = _repository.StoryItems.FirstOrDefault(x => x.Index == PlayerPrefs.GetString("CurrentIndex"));
            
            if (item != null && item.ItemType == StoryItemType.Message)
            {
                StartCoroutine(TypeLetters(item.Author, item.Text));
                // Seen is saved straight away, before typing has finished.
                _repository.StoryItems[_repository.StoryItems.IndexOf(item)].Seen = true;
                _repository.Save();
            }
            else
            {
                Confirm();
            }
        }

        public void Confirm()
        {
            var handler = OnStoryConfirmed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private IEnumerator TypeLetters(string author, string content)
        {
            ContentHolder.text = author + ":\n\n";
            var chars = content.ToList();
            var time = Time.time;
            for (var i=0;i<chars.Count;)
            {
                // At most one character is added per frame, and only after more than 0.075 s of
                // game time. i advances only when a character is added, so a 40-character text
                // takes over 3 s.
                if (time + 0.075f < Time.time)
                {
                    ContentHolder.text += chars[i++];
                    time = Time.time;
                }
                yield return null;
            }
        }
    }
}
