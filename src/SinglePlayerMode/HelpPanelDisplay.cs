/*
 * Runs a paged help overlay that pauses the game while it is open, setting Time.timeScale to 0 on
 * open and back to 1 on close. Left and right buttons move through pageAnimators by triggering
 * fade animations on the outgoing and incoming pages. The arrows are shown or hidden to match the
 * current page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode{
	public class HelpPanelDisplay : MonoBehaviour
	{
		private TBPanPinchZoom _cameraControl;

		public Animator myAnimator;
		public CanvasGroup myCanvasGroup;
		private PanelController _myPanelController;

		private UISFXManager _myUISFXManager;

		public GameObject leftButtonGameObject;
		public GameObject rightButtonGameObject;

		public Animator[] pageAnimators;
		private int _currentPage;
		private int _totalPageNumber;

		void Awake()
		{
			_cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();

			_myPanelController = new PanelController(myAnimator, myCanvasGroup);

			_myUISFXManager = UISFXManager.singleton;

			_currentPage = 0;
			_totalPageNumber = pageAnimators.Length;
		}

		public void OpenHelpPanel()
		{
			// Pausing and the camera flag are applied only if the PanelController reports that it
			// actually opened the panel.
			if (_myPanelController.OpenPanel())
			{
				_cameraControl.isUsingScreenSpaceUI = true;
				UpdateButtons();
				Time.timeScale = 0.0f;
			}
		}

		public void CloseHelpPanel()
		{
			if (_myPanelController.ClosePanel())
			{
				_cameraControl.isUsingScreenSpaceUI = false;
				Time.timeScale = 1.0f;
			}
		}

		public void LeftButtonIsClicked()
		{
			// There is no bounds check here; the method depends on UpdateButtons hiding the left
			// arrow on page 0.
			pageAnimators[_currentPage].SetTrigger("FadeOutToRight");
			pageAnimators[_currentPage-1].SetTrigger("FadeInFromLeft");
			_currentPage--;

			UpdateButtons();
			_myUISFXManager.AButtonIsClicked();
		}

		public void RightButtonIsClicked()
		{
			// Likewise depends on the right arrow being hidden on the last page.
			pageAnimators[_currentPage].SetTrigger("FadeOutToLeft");
			pageAnimators[_currentPage+1].SetTrigger("FadeInFromRight");
			_currentPage++;

			UpdateButtons();
			_myUISFXManager.AButtonIsClicked();
		}

		private void UpdateButtons()
		{
			// The page-0 check comes first, so with a single page the right arrow is shown even
			// though there is no next page.
			if (_currentPage == 0)
			{
				leftButtonGameObject.SetActive(false);
				rightButtonGameObject.SetActive(true);
			}else if (_currentPage == _totalPageNumber - 1)
			{
				leftButtonGameObject.SetActive(true);
				rightButtonGameObject.SetActive(false);
			}else if (_currentPage>0 && _currentPage<_totalPageNumber-1)
			{
				leftButtonGameObject.SetActive(true);
				rightButtonGameObject.SetActive(true);
			}else{
				Debug.LogError("Current page number is wrong!");
			}
		}
	}

}
