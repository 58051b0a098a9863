/*
 * Drives one clickable level marker on the global map. It swaps between closed and open artwork,
 * shows a star sprite for a stored result, and shows a hover tooltip only once a result has been
 * set. A click on the open marker's button first selects it through the scene's
 * GlobalMapController, which saves the choice and is asked to refresh highlights. A click while
 * the marker is already current asks the controller to load the level. LevelInfo is a small asset
 * holding the scene a marker leads to.
 */
using DG.Tweening;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using RescueTeam.Level;
using RescueTeam.Profiles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace RescueTeam.Level.GlobalMap
{
	public class GlobalMapLevel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		Button _openSceneButton; 
		
		[SerializeField] private Animator _highlightAnimator;
        [SerializeField] private LevelInfo _levelInfo;
		[SerializeField] private GameObject _ImageClosed;
		[SerializeField] private GameObject _imageOpen;
		[SerializeField] private Image _starsCountImage;

		private LevelResult _levelResult;
		
		private GlobalMapController globalMapController;
		/// <summary>
		/// Set only by SetLevelInfo; OpenLevel alone leaves it false, so hovering does nothing on
		/// markers unlocked without a result.
		/// </summary>
		private bool _levelOpened;

		public bool LevelOpened => _levelOpened;
		public LevelInfo LevelInfo
		{
			get => _levelInfo;
			set => _levelInfo = value;
		}

		public LevelResult LevelResult => _levelResult;
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (!_levelOpened) {
				return;
			}
			
			SceneSingleton<GlobalMapTooltip>.Instance.OpenTooltip(_levelResult, transform.position);
		}
		
		public void OnPointerExit(PointerEventData eventData)
		{
			if (!_levelOpened) {
				return;
			}
			SceneSingleton<GlobalMapTooltip>.Instance.CloseTooltip();
		}


		/// <summary>
		/// Unlocks the marker visually without a result, so the star sprite and tooltip stay unset.
		/// </summary>
		public void OpenLevel()
		{
			_ImageClosed.SetActive(false);
			_imageOpen.SetActive(true);
			
			_openSceneButton = _imageOpen.GetComponentInChildren<Button>();
			// Removing before adding keeps repeated OpenLevel or SetLevelInfo calls from attaching
			// SetCurrentlevel more than once.
			_openSceneButton.onClick.RemoveListener(SetCurrentlevel);
			_openSceneButton.onClick.AddListener(SetCurrentlevel);
			// SetCurrentlevel reads this cached controller, so it is filled in the same call that
			// attaches the click listener.
			globalMapController = SceneSingleton<GlobalMapController>.Instance;
		}
		
		/// <summary>
		/// Marks the level opened and shows its earned stars.
		/// </summary>
		public void SetLevelInfo(LevelResult levelResult)
		{
			_levelOpened = true;
			_levelResult = levelResult;
			// The controller picks the sprite from the result, so _levelResult must be assigned
			// before this line.
			_starsCountImage.sprite = SceneSingleton<GlobalMapController>.Instance.GetStarSprite(_levelResult);
			_imageOpen.SetActive(true);
			_ImageClosed.SetActive(false);
			
			_openSceneButton = _imageOpen.GetComponentInChildren<Button>();
			_openSceneButton.onClick.RemoveListener(SetCurrentlevel);
			_openSceneButton.onClick.AddListener(SetCurrentlevel);
			globalMapController = SceneSingleton<GlobalMapController>.Instance;
        }

        public void UpdateSelectedLevel()
		{
			// The highlight is shown only while this marker is the controller's current level.
			if (SceneSingleton<GlobalMapController>.Instance.CurrentLevel != this) {
				_highlightAnimator.SetBool("Show", false);
			}else {
				_highlightAnimator.SetBool("Show", true);
			}
		}

		public void SetCurrentlevel()
		{
			// A click on a marker that is not current selects, saves and highlights it; a click on
			// the marker that is already current loads the level instead.
			if (globalMapController.CurrentLevel == null ||globalMapController.CurrentLevel != this)
			{
				globalMapController.SetCurrentLevel(this);				
				globalMapController.SaveCurrentLevel();			
				globalMapController.UpdateHighlight();
				
				_highlightAnimator.SetBool("Show", true);
			}else{
				SceneSingleton<GlobalMapController>.Instance.LoadLevel();
			}
		}
    }

	/// <summary>
	/// Asset wrapping the scene reference a marker leads to, created from the GlobalMap/LevelInfo
	/// asset menu.
	/// </summary>
	[CreateAssetMenu(menuName = "GlobalMap/LevelInfo", fileName = "LevelInfo")]
	public class LevelInfo : ScriptableObject
	{
		[SerializeField] private SceneField _scene;

		public SceneField Scene => _scene;

	}
}
