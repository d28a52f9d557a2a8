/*
 * Keeps the Story screen's items in an XML file under the persistent data path and provides the
 * row view and item type they use. On first run the constructor builds the items from a bundled
 * StoryData resource and writes them out; otherwise it deserializes the saved list. In both cases
 * the list ends sorted by Order. Changes such as Seen flags persist only once Save is called, and
 * Save overwrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace IxveRio.EgoProtocol.Data
{
	/// <summary>
	/// Repository that encapsulates data driving the Story screen
	/// </summary>
	public class StoryDataRepository
	{
		public List<StoryItem> StoryItems { get; private set; }

		private readonly string _filename = Application.persistentDataPath + "/StoryData.xml";

		public StoryDataRepository()
		{
			StoryItems = new List<StoryItem>();

			if (!File.Exists(_filename))
			{
				CreateInitialData();
				Save();
			}
			else
			{
				Load();
			}
		}

		/// <summary>
		/// Deletes the data source. THIS CANNOT BE UNDONE
		/// </summary>
		public void Clear()
		{
			// Only the file is removed; StoryItems in memory stay, and the next repository
			// construction reseeds from the resource.
			File.Delete(_filename);
		}

		#region Private Helpers

		private void CreateInitialData()
		{
			var doc = new XmlDocument();
			var defaultResource = Resources.Load<TextAsset>("StoryData");
			doc.LoadXml(defaultResource.text);
			var itemNodes = doc.GetElementsByTagName("Item");

			foreach (XmlElement node in itemNodes)
			{
				var newStoryItem = new StoryItem();

				newStoryItem.Index = node.GetAttribute("index");
				// Any type other than "log", including a missing attribute, becomes a Message.
				newStoryItem.ItemType = node.GetAttribute("type") == "log" ? StoryItemType.Log : StoryItemType.Message;
				newStoryItem.Author = node.GetAttribute("author");
				newStoryItem.Text = node.GetAttribute("text");
				// int.Parse throws if order is missing or not numeric, which aborts the
				// constructor.
				newStoryItem.Order = int.Parse(node.GetAttribute("order"));

				if (newStoryItem.ItemType == StoryItemType.Log)
				{
					newStoryItem.Date = node.GetAttribute("date");
				}

				StoryItems.Add(newStoryItem);

				StoryItems = StoryItems.OrderBy(o => o.Order).ToList();
			}
		}

		private void Load()
		{
			StoryItems.Clear();

			using (var reader = File.OpenText(_filename))
			{
				var serializer = new XmlSerializer(typeof(List<StoryItem>));
				StoryItems = serializer.Deserialize(reader) as List<StoryItem>;
			}

			StoryItems = StoryItems.OrderBy(o => o.Order).ToList();
		}

		public void Save()
		{
			// CreateText truncates an existing file, so each save replaces the full list.
			using (var writer = File.CreateText(_filename))
			{
				var serializer = new XmlSerializer(typeof(List<StoryItem>));
				serializer.Serialize(writer, StoryItems);
			}
		}

		#endregion
	}

	public class StoryEntryViewModel : MonoBehaviour
	{
		public Sprite Sprite
		{
			get { return _image.sprite; }
			set { _image.sprite = value; }
		}

		public string TopText
		{
			get { return _topText.text; }
			set { _topText.text = value; }
		}

		public string BottomText
		{
			get { return _bottomText.text; }
			set { _bottomText.text = value; }
		}

		public StoryItem StoryItem { get; private set; }

		private UnityEngine.UI.Image _image;
		private UnityEngine.UI.Text _topText;
		private UnityEngine.UI.Text _bottomText;

		public Sprite Log;
		public Sprite Message;

		/// <summary>
		/// Must run before the Sprite and text properties are used, since it looks up the Image,
		/// TopText and BottomText children they wrap.
		/// </summary>
		public void Init(StoryItem item)
		{
			_image = transform.FindChild("Image").GetComponent<UnityEngine.UI.Image>();
			_topText = transform.FindChild("TopText").GetComponent<UnityEngine.UI.Text>();
			_bottomText = transform.FindChild("BottomText").GetComponent<UnityEngine.UI.Text>();

			// Logs show the author over the date with the Log sprite; messages show "From:" over
			// the author with the Message sprite.
			if (item.ItemType == StoryItemType.Log)
			{
				TopText = item.Author;
				BottomText = item.Date;
				Sprite = Log;
			}
			else
			{
				TopText = "From:";
				BottomText = item.Author;
				Sprite = Message;
			}

			StoryItem = item;
		}
	}

	public class StoryItem
	{
		public string Index { get; set; }
		public string Author { get; set; }
		public string Date { get; set; }
		public string Text { get; set; }
		public Sprite ContentSprite { get; set; }
		public StoryItemType ItemType { get; set; }
		public bool Seen { get; set; }
		/// <summary>
		/// Sort key for StoryItems; Index is kept as a separate string.
		/// </summary>
		public int Order { get; set; }
	}
}
