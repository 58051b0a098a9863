/*
 * Scene singleton for a single park tooltip. ParkBuilding opens it on hover and closes it on exit.
 * The tooltip is placed beside the building and shifted toward the centre, and it shows the
 * localized name, plus the localized price when the building is not yet bought.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Map.Park
{
    public class ParkTooltip : SceneSingleton<ParkTooltip>
    {
        [SerializeField] GameObject _tooltip;

        [SerializeField] Text _tooltipText;

        protected override void Init()
        {
        }

        public void OpenTooltip(BuildingInformation buildingInformation, Vector3 position)
        {
            _tooltip.SetActive(true);

            _tooltip.transform.position = position + PositionOffset(position);

            if (buildingInformation.IsBought)
            {
                string name = LocalizationManager.Instance.GetString(buildingInformation.BuildingName);

                _tooltipText.text = name;
            }
            else
            {
                string name = LocalizationManager.Instance.GetString(buildingInformation.BuildingName);

                string price = LocalizationManager.Instance.GetString("Price");

                // For example, an unbought building costing 120 shows the name, a line break, then
                // "Price: 120" using the localized label.
                _tooltipText.text = string.Format("{0}\n{1}: {2}", name, price, buildingInformation.Cost);
            }
        }

        /// <summary>
        /// Moves the tooltip toward the origin on each axis. A building at (2, -3) gets (-1.4, 1),
        /// and one at (0, 0) gets (1.4, 1). The returned Vector2 becomes a Vector3 with z 0, so
        /// depth is unchanged.
        /// </summary>
        Vector3 PositionOffset(Vector3 position)
        {
            float x;

            if (position.x > 0)
                x = -1.4f;
            else
                x = 1.4f;

            float y;

            if (position.y > 0)
                y = -1f;
            else
                y = 1f;

            return new Vector2(x, y);
        }

        public void CloseTooltip()
        {
            _tooltip.SetActive(false);
        }
    }
}
