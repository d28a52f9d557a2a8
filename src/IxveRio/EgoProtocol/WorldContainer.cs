/*
 * Fills a world panel from a World. Init gives each StageButton its stage, a consecutive stage
 * number as its label and the loading overlay, then titles the panel.
 */
using System.Collections.Generic;
using System.Linq;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.EgoProtocol {
    public class WorldContainer : MonoBehaviour
    {
        public Text Title;
        public List<StageButton> Buttons; 

        private World _world;

        private void Awake()
        {
            // The list is rebuilt from the child StageButtons, replacing anything assigned in the
            // Inspector. Init indexes it by stage, so there must be at least as many buttons as
            // stages.
            Buttons = gameObject.GetComponentsInChildren<StageButton>().ToList();
        }

        public void Init(World world, int firstStageNumber, RectTransform Loading)
        {
            this._world = world;

            // With firstStageNumber 10, a nine-stage world's buttons read 10 through 18.
            for (var i = 0; i < this._world.Stages.Count; i++)
            {
                Buttons[i].Init(this._world.Stages[i], (firstStageNumber + i).ToString(), Loading);
            }

            // The title is appended to the object's name, so each Init call makes the name longer.
            this.gameObject.name += this._world.Title;
            this.Title.text = this._world.Title;
        }
    }
}
