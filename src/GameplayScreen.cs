/*
 * Drives the battle HUD: the wave timer, the countdown between waves, the mother tree skill
 * cooldown, energy and token readouts, and the panels that toggle open and shut. Each frame,
 * Update either counts down the gap before the next wave (set by EndWave) or ticks the wave timer,
 * and separately fills the cooldown image until the skill is usable. Collecting a token takes two
 * steps: PlayFxTokenPvUDrop spawns the drop and clears isGetTokenPvU, and PlayFxGetTokenPvU flies
 * the token away and adds a random amount. EndGame stops the timer display and fades into the
 * result dialog.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameplayScreen : SingletonMono<GameplayScreen> {

	[SerializeField]
	private AudioClip battleMusic;
	
	[SerializeField]
	private AudioClip tokenSoundDrop;
	
	[SerializeField]
	private AudioClip tokenSoundGet;
	
	[SerializeField]
	private CanvasGroup panelUpgradeUndead;

	/// <summary>
	/// Flipped after every OnbtnUpgradeUndeadClick to choose between a fade in and a fade out.
	/// </summary>
	private bool isPanelUpgradeUndeadOpen = false;

	[SerializeField]
	private RectTransform panelProfile;
	
	[SerializeField]
	private CanvasGroup panelProfileChilds;

	private bool isPanelProfileOpen = false;

	[SerializeField]
	private GameObject opponentObj;

	[SerializeField]
	private TextMeshProUGUI			txtOpponentView;
	
	[SerializeField]
	private TextMeshProUGUI			txtTimer;
	
	[SerializeField]
	private TextMeshProUGUI			txtWave;
	
	[SerializeField]
	private TextMeshProUGUI			txtCountdownNextWave;
	
	[SerializeField]
	private TextMeshProUGUI			txtMotherTreeHP;

	[SerializeField]
	private TextMeshProUGUI			txtAllUndeadHP;
	
	[SerializeField]
	private Image					imgCooldown;

	[SerializeField]
	private TextMeshProUGUI 		txtEnergy;
	
	[SerializeField]
	private TextMeshProUGUI 		txtToken;
	
	[SerializeField]
	private GameObject				tokenCollectPrefab;
	/// <summary>
	/// The dropped token clone waiting to be collected; PlayFxGetTokenPvU hands it off and nulls
	/// this field.
	/// </summary>
	private Animation				tokenCollect;

	[SerializeField]
	private CanvasGroup 			waveUI;
	
	[SerializeField]
	private Image					fadeEngame;
	
	[SerializeField]
	private RectTransform			btnSetting;

	[SerializeField]
	private TextMeshProUGUI			txtMothertreeLv;
	
	[SerializeField]
	private ParticleSystem			mothertreeUpgradeFX;

	[SerializeField]
	private CanvasGroup 			CdNextWavePanel;
	
	[SerializeField]
	private TextMeshProUGUI			txtMinusEneryAnim;
	
	[SerializeField]
	private PlantPanelInfo			info;
	
	private GameObject				plantInfoObject;

	[SerializeField]
	private Transform				plantInfoContainer;

	//========
	private int						currMotherTreeLv = 1;
	/// <summary>
	/// Seconds left in the current wave; reset to 120 at each wave start and shown as m:ss.
	/// </summary>
	private float					timer = 120f;
	private int						nextWave = 1;
	
	private bool					isEndGame = false;
	
	/// <summary>
	/// While above zero, Update counts this gap down instead of the wave timer.
	/// </summary>
	private float					nextWaveStartAfterTime = 0f;
	private const float				motherTreeCooldownDefault = 30f;
	/// <summary>
	/// Remaining cooldown seconds; the fill is 1 - remaining/30, so 12 s left gives a fill of 0.6.
	/// </summary>
	private float					motherTreeCooldown = motherTreeCooldownDefault;
	private bool					isCanUseSkill = false;

	/// <summary>
	/// Running token total, rounded to two decimals and copied to SaveDataManager.Token.
	/// </summary>
	private float					currToken = 0f;

	float							currHPMotherTree = 100f;
	
	/// <summary>
	/// True when no dropped token is pending, so PlayFxGetTokenPvU acts only once per drop.
	/// </summary>
	private bool					isGetTokenPvU	= true;
	/// <summary>
	/// SetUIToken adds one of these amounts, picked uniformly at random, for each collected token.
	/// </summary>
	List<float>						lstTempToken	= new List<float> { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f };
	
	public float GetCurrToken {
		get { return currToken; }
	}

	void Start () {

		SingletonMono<SoundManager>.Instance.PlayMusic(battleMusic, 0.5f);
		
		panelUpgradeUndead.gameObject.SetActive(true);

		SetupUIForGameMode();
		
		motherTreeCooldown = motherTreeCooldownDefault;
		imgCooldown.fillAmount = 0f;
		
		DisplayTime(timer);

		txtToken.text = "" + currToken;
		// A zero duration hides the wave banner at once.
		waveUI.DOFade(0, 0);

		Color color = fadeEngame.color;
		color.a = 0f;
		fadeEngame.color = color;
		fadeEngame.gameObject.SetActive(false);
		
		if (Singleton<SaveDataManager>.Instance.GameMode == GMode.Surviral) {
			btnSetting.anchoredPosition = new Vector3(-208, -142);
		}

		txtMothertreeLv.text = "<size=70%>lv. <size=100%>" + currMotherTreeLv;

		CdNextWavePanel.alpha = 0f;
		txtMinusEneryAnim.alpha = 0f;
	}
	
	void Update () {

		if (nextWaveStartAfterTime > 0) {
			
			nextWaveStartAfterTime -= Time.deltaTime;
			// Clamped so the text never shows a negative count; the zero also makes the outer
			// branch fail next frame, so the wave starts only once.
			if (nextWaveStartAfterTime < 0) {
				nextWaveStartAfterTime = 0;
			}
			
			txtCountdownNextWave.text = "Wave " + nextWave + " in " + Mathf.FloorToInt(nextWaveStartAfterTime % 60) + "s";
			
			if (nextWaveStartAfterTime <= 0f) {

				UpdateUIWave(nextWave);

				timer = 120f;

				UtilFunctions.WaitForSecond(2f, gameObject, () => {
					GamePlayController.Instance.EditMap(false);
				});
			}
		} else {
			// Once the timer reaches zero, DisplayTime calls TimerEnd every frame until EndGame
			// sets isEndGame.
			timer -= Time.deltaTime;
			DisplayTime(timer);
		}

		// A mother tree with ID 0 has no timed cooldown; UpdateUIWave re-arms its skill at each
		// wave start.
		if (GamePlayController.Instance.CurrentMotherTree != null && GamePlayController.Instance.CurrentMotherTree.GetID == 0) {
			//no cool down
			
		} else {
			
			if (motherTreeCooldown > 0 && !isCanUseSkill) {
				motherTreeCooldown -= Time.deltaTime;
				imgCooldown.fillAmount = 1f - (motherTreeCooldown/motherTreeCooldownDefault);
				
				// Image.fillAmount clamps to 0..1, so once the cooldown goes negative the fill
				// reads exactly 1 and this check passes.
				if (imgCooldown.fillAmount == 1f) {
					isCanUseSkill = true;
					AnimationReady();
				}
			}
		}
	}

	/// <summary>
	/// Clones the hidden token template under the same parent and plays its drop clip; the clone
	/// waits in tokenCollect.
	/// </summary>
	public void PlayFxTokenPvUDrop (Vector3 undeadPos) {
		
		tokenCollect = Instantiate(tokenCollectPrefab, tokenCollectPrefab.transform.parent).GetComponent<Animation>();
		tokenCollect.gameObject.SetActive(true);
		
		tokenCollect.Play("Token_Drop");
		
		isGetTokenPvU = false;
		
		SingletonMono<SoundManager>.Instance.PlaySound(tokenSoundDrop, .75f);
	}

	/// <summary>
	/// Moves the clone into a local so that tokenCollect is free for a new drop, then destroys the
	/// clone after the 1.5 s flight and only then adds the token value.
	/// </summary>
	public void PlayFxGetTokenPvU () {
		
		if (isGetTokenPvU) return;
		
		isGetTokenPvU = true;
		
		tokenCollect.Play("Token_Flying");
		Animation flyingToken = tokenCollect;
		tokenCollect = null;
		
		UtilFunctions.WaitForSecond(1.5f, gameObject, () => {
			Destroy(flyingToken.gameObject);
			
			SetUIToken();
		});
		
		SingletonMono<SoundManager>.Instance.PlaySound(tokenSoundGet, .75f);
	}
	
	/// <summary>
	/// Update picks up the nonzero gap on the next frame; DOKill stops a fade out that is still
	/// running so the fade in is not overridden.
	/// </summary>
	public void EndWave(float waveStartAfterTime, int nextWave) {

		this.nextWaveStartAfterTime = waveStartAfterTime;
		this.nextWave = nextWave;
		
		CdNextWavePanel.DOKill();
		CdNextWavePanel.DOFade(1, 0.5f);
	}
	
	/// <summary>
	/// Collects any pending token first, re-arms an ID 0 skill, shows the banner for 3 s and hides
	/// the countdown panel.
	/// </summary>
	public void UpdateUIWave(int wave) {

		PlayFxGetTokenPvU();

		txtWave.text = "Wave " + wave;
		
		if (GamePlayController.Instance.CurrentMotherTree.GetID == 0) {
			isCanUseSkill = true;
			imgCooldown.fillAmount = 1f;
			AnimationReady();
		}
		
		waveUI.DOKill();
		waveUI.DOFade(1, 0.5f);

		UtilFunctions.WaitForSecond(3f, gameObject, () => {
			waveUI.DOFade(0, 1f);
		});
		
		CdNextWavePanel.DOFade(0, 0.5f);
	}

	/// <summary>
	/// In arena modes the button label names the view that the button switches to.
	/// </summary>
	private void SetupUIForGameMode() {

		switch (Singleton<SaveDataManager>.Instance.GameMode) {
		
			case GMode.Surviral:
				opponentObj.SetActive(false);
				break;
			
			case GMode.Arena_MyView:
				opponentObj.SetActive(true);
				txtOpponentView.text = "Opponent\nView";
				break;
			
			case GMode.Arena_OpponentView:
				opponentObj.SetActive(true);
				txtOpponentView.text = "Return";
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// DOKill cancels a running fade out, so its OnComplete cannot deactivate the panel after a
	/// quick reopen.
	/// </summary>
	public void OnbtnUpgradeUndeadClick () {
		
		panelUpgradeUndead.DOKill();
		
		if (!isPanelUpgradeUndeadOpen) {
			panelUpgradeUndead.alpha = 0f;
			panelUpgradeUndead.gameObject.SetActive(true);
			
			panelUpgradeUndead.DOFade(1, 1);
		} else {
			panelUpgradeUndead.DOFade(0, 0.5f).OnComplete(() => {
				panelUpgradeUndead.gameObject.SetActive(false);
			});
		}
		
		isPanelUpgradeUndeadOpen = !isPanelUpgradeUndeadOpen;
	}
	
	/// <summary>
	/// Widens the panel from 256 to 800 with a bounce and fades its children in, or reverses both.
	/// </summary>
	public void OnbtnAvatarClicked () {
		
		Debug.Log("OnbtnAvatarClicked");
		
		panelProfile.DOKill();

		if (!isPanelProfileOpen) {
			panelProfileChilds.alpha = 0f;
			panelProfileChilds.DOFade(1, 1);
			panelProfile.DOSizeDelta(new Vector2(800, 256), 1).SetEase(Ease.OutBounce);
		} else {
			panelProfileChilds.DOFade(0, 0.5f);
			panelProfile.DOSizeDelta(new Vector2(256, 256), 1).SetEase(Ease.OutBounce);
		}
		
		isPanelProfileOpen = !isPanelProfileOpen;
	}
	
	/// <summary>
	/// Swaps only the two arena views; other modes stay unchanged, but the UI is refreshed either
	/// way.
	/// </summary>
	public void OnbtnOpponentViewClicked() {
		
		var gmode = Singleton<SaveDataManager>.Instance.GameMode;
		
		if (gmode == GMode.Arena_MyView) {
			Singleton<SaveDataManager>.Instance.GameMode = GMode.Arena_OpponentView;
		} else if (gmode == GMode.Arena_OpponentView) {
			Singleton<SaveDataManager>.Instance.GameMode = GMode.Arena_MyView;
		}
		
		SetupUIForGameMode();
	}

	public void OnbtnSettingClicked() {
		
		SingletonMonoAwake<UIManager>.Instance.ShowDialog(DialogName.UISettingDlg, null);
	}

	/// <summary>
	/// Ignored until the cooldown fill is full; after the skill fires, the 30 s cooldown restarts
	/// from an empty fill, which also ends the AnimationReady pulse.
	/// </summary>
	public void OnbtnMothreeSkillClicked() {
		
		if (!isCanUseSkill) return;
		
		Debug.Log("Alex: OnbtnMothreeSkillClicked");
		
		GamePlayController.Instance.MotherTreeDoSkill();
		
		imgCooldown.DOKill();

		isCanUseSkill = false;
		
		motherTreeCooldown	= motherTreeCooldownDefault;
		imgCooldown.fillAmount = 0f;
	}

	/// <summary>
	/// Plays the upgrade effect and shows the level raised by one.
	/// </summary>
	public void OnMothreeUpgradeClicked() {
		
		mothertreeUpgradeFX.gameObject.SetActive(true);
		mothertreeUpgradeFX.Play(true);
		
		currMotherTreeLv++;
		txtMothertreeLv.text = "<size=70%>lv. <size=100%>" + currMotherTreeLv;
	}

	public void OnbtnSummonClicked() {

		GamePlayController.Instance.SummonPlant();
	}
	
	/// <summary>
	/// Takes an HP fraction, clamps it to 0..1 and truncates it to a whole percent: 0.456 shows
	/// 45%.
	/// </summary>
	public void OnMotherTreeHPChange(float currHP) {
		
		if (currHP > 1f) {
			currHP = 1f;
		} else if (currHP < 0f) { 
			currHP = 0f;
		}

		this.currHPMotherTree = (int)(currHP * 100f);
		txtMotherTreeHP.text = this.currHPMotherTree + "%";
	}

	/// <summary>
	/// Only negatives are clamped, so 1.2 shows 120%.
	/// </summary>
	public void OnAllUndeadsHPChange(float currHP) {
		
		if (currHP < 0f) { 
			currHP = 0f;
		}
		txtAllUndeadHP.text = (int)(100f * currHP) + "%";
	}

	/// <summary>
	/// 125.7 s gives minutes 2 and seconds 5, shown as "2:05"; zero or below shows 0:00 and calls
	/// TimerEnd.
	/// </summary>
	private void DisplayTime(float timeToDisplay)
	{
		if (isEndGame) return;
		
		if (timeToDisplay <= 0)
		{
			txtTimer.text = string.Format("{0:0}:{1:00}", 0, 0);
			
			GamePlayController.Instance.TimerEnd();
		}
		else
		{
			float minutes = Mathf.FloorToInt(timeToDisplay / 60);
			float seconds = Mathf.FloorToInt(timeToDisplay % 60);
			
			txtTimer.text = string.Format("{0:0}:{1:00}", minutes, seconds);
		}
	}
	
	/// <summary>
	/// A negative add floats "-n" from local y 84 up to 284 while it fades over 0.5 s; the scale is
	/// reset before each punch so punches do not pile up.
	/// </summary>
	public void SetUIEnergy(int energy, int add) {
		
		if (add < 0) {
			txtMinusEneryAnim.alpha = 1;
			txtMinusEneryAnim.transform.DOKill();
			txtMinusEneryAnim.transform.localPosition = new Vector3(-62, 84);
			
			txtMinusEneryAnim.transform.DOLocalMoveY(284, 0.5f);
			txtMinusEneryAnim.DOFade(0, 0.5f);
			
			txtMinusEneryAnim.text = "" + add;
		}

		txtEnergy.text = "" + energy;
		
		txtEnergy.transform.DOKill();
		txtEnergy.transform.localScale = Vector3.one;
		
		txtEnergy.transform.DOPunchScale(new Vector3(.1f, .1f, 1f), .3f);
	}
	
	/// <summary>
	/// Rounding to two decimals keeps sums like 1.3 + 0.4 at 1.7 despite float error.
	/// </summary>
	public void SetUIToken() {

		int index = UnityEngine.Random.Range(0, lstTempToken.Count);
		currToken += lstTempToken[index];
		
		currToken = (float)Math.Round(currToken, 2);
		
		txtToken.text = "" + currToken;
		
		txtToken.transform.DOKill();
		txtToken.transform.localScale = Vector3.one;
		
		txtToken.transform.DOPunchScale(new Vector3(.1f, .1f, 1f), .3f);
		
		Singleton<SaveDataManager>.Instance.Token = currToken;
	}

	/// <summary>
	/// Pulses the alpha from 1 to 0.5 and back in 0.3 s steps, and repeats only while the fill is
	/// still full.
	/// </summary>
	private void AnimationReady() {

		imgCooldown.DOFade(0.5f, 0.3f).OnComplete(() => {
			imgCooldown.DOFade(1, 0.3f).OnComplete(() => {
				
				if (imgCooldown.fillAmount == 1f) {
					AnimationReady();
				}
			});
		});
	}
	
	public void OnTokenClicked() {
		
		PlayFxGetTokenPvU();
	}

	/// <summary>
	/// isEndGame is set at once, so the timer stops at once; after the 3 s fade, state is 0 for
	/// survival and 1 otherwise, and waves completed is the current wave minus one.
	/// </summary>
	public void EndGame() {
		
		info.gameObject.SetActive(false);
		
		fadeEngame.gameObject.SetActive(true);
		fadeEngame.DOFade(0.9f, 3f).OnComplete(() => {
			
			var resultData = new ResultData();
			
			resultData.state = Singleton<SaveDataManager>.Instance.GameMode == GMode.Surviral ? 0 : 1;
			resultData.waveCompleted = GamePlayController.Instance.CurrentWave - 1;
			resultData.tokenEarned = GetCurrToken;
			resultData.undeadKills = GamePlayController.Instance.GetTotalUndeadsKilled;
			
			SingletonMonoAwake<UIManager>.Instance.ShowDialog(DialogName.UIResultDlg, resultData);
		});
		
		isEndGame = true;
	}

	/// <summary>
	/// Shows the info panel, then replaces the previous preview with the plant prefab's
	/// SkeletonGraphic object at double scale.
	/// </summary>
	public void OnbtnInforClicked(int plantID) {
		
		Debug.Log("OnbtnInforClicked: " + plantID);
		
		info.gameObject.SetActive(true);
		info.transform.DOPunchScale(new Vector3(.1f, .1f, .1f), .3f);
		info.ShowInfo(plantID);
		
		if (plantInfoObject != null) {
			Destroy(plantInfoObject);
		}
		
		var spineGraphicPrefab = GameObjectUtils.LoadPrefab(Constant.PATH_INVENTORY_PLANT + plantID).GetComponentInChildren<Spine.Unity.SkeletonGraphic>();
		
		plantInfoObject = Instantiate(spineGraphicPrefab.gameObject, plantInfoContainer);
		plantInfoObject.transform.localScale = new Vector3(2f, 2f, 1f);
	}

}
