/*
 * On Start, parses the saved query string, then clones EntryTemplate under List for every seen
 * item from StoryDataRepository, with each button putting its item's text into Content.
 */
using System.Linq;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// Lists the story items seen so far and shows the text of the one chosen. Opened with
    /// "?from=SCENE&index=STAGE" in StorySceneQueryString; Back returns to SCENE.
    /// </summary>
    public class StoryScene : MonoBehaviour
    {
        public StoryEntryViewModel EntryTemplate;
        public RectTransform List;
        public Text Content;

        private string _from;

        private void Start()
        {
            // Splits on '&' then '='; pairs without exactly one '=' are skipped, and a duplicate
            // key makes ToDictionary throw.
            var query = PlayerPrefs.GetString("StorySceneQueryString").TrimStart('?').Split('&')
                .Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            // A query lacking the from or index key throws KeyNotFoundException at these lookups.
            _from = query["from"];

            var repository = new StoryDataRepository();
            foreach (var item in repository.StoryItems.Where(i => i.Seen))
            {
                var entry = Instantiate(EntryTemplate) as StoryEntryViewModel;
                entry.transform.parent = List;
                entry.Init(item);
                var shown = item;
                entry.GetComponent<Button>().onClick.AddListener(() => Show(shown));
                // The empty-text check opens only the first item matching the stage index,
                // provided Content starts blank.
                if (item.Index == query["index"] && Content.text == "")
                {
                    Show(item);
                }
            }
        }

        private void Show(StoryItem item)
        {
            Content.text = item.Text;
        }

        public void Back()
        {
            Application.LoadLevel(_from);
        }
    }
}
