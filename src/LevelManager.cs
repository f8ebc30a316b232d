/*
 * Shows an experience bar when the player earns experience, animates the gain, and writes any
 * level-up into the saved game data. ExpEarned starts an EarnExpAnim coroutine and, if the bar is
 * hidden, slides and fades it in. Each coroutine waits until the previous one clears the animating
 * flag, so gains play one at a time. Once a gain's tween chain ends, CloseExp is scheduled two
 * seconds later, and the next queued gain cancels that when it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Assets.SimpleLocalization.Scripts;


    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; a second LevelManager destroys its own GameObject instead.
        /// </summary>
        public static LevelManager instance;
        /// <summary>
        /// Fetched in Start from SaveManager; EarnExpAnim changes its currentExp, playerLevel and
        /// skillPoints.
        /// </summary>
        private GameData gameData;


        [SerializeField] [Header("Datas")]
        PlayerLevelData playerLevelData;
        public ExpData expData;

        [SerializeField]
        [Header("Ui elements")]
        GameObject levelBarParent;
        [SerializeField]
        Image levelBar;
        [SerializeField]
        Image levelBgImg;
        [SerializeField]
        Text levelNameText;
        [SerializeField]
        Text levelProgressText;
        [SerializeField]
        Text earnedExpText;

        /// <summary>
        /// True while one gain is animating; queued EarnExpAnim coroutines wait until it is false.
        /// </summary>
        bool animating;
        /// <summary>
        /// True from the slide-in until CloseExp runs, so repeated gains don't restart the
        /// entrance.
        /// </summary>
        bool levelBarIsActive;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
            levelBarParent.SetActive(false);
        }

        void Start()
        {
            gameData = Managers.SaveManager.Instance.GetGameData();
            animating = false;
        }

        void Update()
        {

        }

        public void ExpEarned(string text,float exp)
        {
            StartCoroutine(EarnExpAnim(text,exp));

            if (levelBarIsActive == false)
            {
                levelBarIsActive = true;

                // Killing running tweens stops a CloseExp slide-out, so its OnComplete can't
                // deactivate the bar after it is shown again.
                levelNameText.DOKill();
                levelBar.DOKill();
                levelProgressText.DOKill();
                levelBgImg.DOKill();
                levelBarParent.transform.DOKill();

                // The bar starts 200 units below and rises to zero in 0.5s while each element
                // fades in from alpha 0 after 0.15s.
                levelBarParent.transform.localPosition = Vector3.up * -200;
                levelBarParent.SetActive(true);
                levelBarParent.transform.DOLocalMove(Vector3.zero, 0.5f);
                levelNameText.color = new Color(levelNameText.color.r, levelNameText.color.g, levelNameText.color.b, 0);
                levelNameText.DOFade(1, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.15f);
                levelBar.color = new Color(levelBar.color.r, levelBar.color.g, levelBar.color.b, 0);
                levelBar.DOFade(1, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.15f);
                levelProgressText.color = new Color(levelProgressText.color.r, levelProgressText.color.g, levelProgressText.color.b, 0);
                levelProgressText.DOFade(1, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.15f);
                levelBgImg.color = new Color(levelBgImg.color.r, levelBgImg.color.g, levelBgImg.color.b, 0);
                // The background stops at 0.66 alpha, not fully opaque.
                levelBgImg.DOFade(0.66f, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.15f);
               
            }
            
           
        }

        IEnumerator EarnExpAnim(string text,float exp)
        {
            yield return new WaitUntil(()=> animating == false);
            // A pending close is dropped because this gain keeps the bar on screen.
            CancelInvoke("CloseExp");
            animating = true;
            bool levelUp = false;
           
            earnedExpText.gameObject.SetActive(false);          
            earnedExpText.text = text.Localize() + " +" + exp + "exp";

            // Clamps the level index to the table: with 10 levels and playerLevel 12, index 9 is
            // used, so later levels reuse the last threshold.
            int _level = playerLevelData.levels.Count <= gameData.playerLevel ? playerLevelData.levels.Count - 1 : gameData.playerLevel;
           
            // Shows the pre-gain fraction first, e.g. 30 of 100 exp gives 0.3.
            levelBar.fillAmount = (gameData.currentExp / playerLevelData.levels[_level].exp);
            float oldExp = gameData.currentExp;
            gameData.currentExp += exp;
            PlayerLevel playerLvl = playerLevelData.levels[_level];
            // At most one level per gain: threshold 100, current 90 plus 50 gives one level and 40
            // carried over, even if 40 exceeds the next threshold.
            if (gameData.currentExp >= playerLvl.exp)
            {
                levelUp = true;

                gameData.playerLevel += 1;
                gameData.currentExp = gameData.currentExp - playerLvl.exp;               
                gameData.skillPoints += playerLvl.skillPoints;
                NotificationController.instance.SetNotification("SkillNotification");
                StorageAuctionPlanner.Instance.LevelPlanCheck();

            }



            // The label starts at the pre-gain value; the tweens below count it up.
            levelProgressText.text = oldExp + " / "+playerLevelData.levels[_level].exp;
            levelNameText.text = playerLevelData.levels[_level].levelName.Localize();



            yield return new WaitForSeconds(0.5f);

            // Alpha is set to 0 before activating so the text fades in.
            earnedExpText.DOFade(0, 0);
            earnedExpText.gameObject.SetActive(true);
            earnedExpText.DOFade(1, 0.4f);

            if (levelUp == true)
            {
                // Recomputed so the second half of the animation uses the new level's threshold.
                _level = playerLevelData.levels.Count <= gameData.playerLevel ? playerLevelData.levels.Count - 1 : gameData.playerLevel;                
                // While the bar fills to full, the counter climbs to the old level's threshold.
                DOTween.To(() => oldExp, x => oldExp = x, playerLvl.exp, 0.5f).OnUpdate(() => {
                    levelProgressText.text = oldExp.ToString("F0") + " / " + playerLvl.exp;                  
                });
                // After the bar fills, the counter and bar restart at zero and rise to the
                // carried-over exp against the new threshold.
                levelBar.DOFillAmount(1, 0.5f).OnComplete(() => { 
                    oldExp = 0;
                    DOTween.To(() => oldExp, x => oldExp = x, gameData.currentExp, 0.5f).OnUpdate(() => {
                        levelProgressText.text = oldExp.ToString("F0") + " / " + playerLevelData.levels[_level].exp;                       
                    });
                    levelBar.fillAmount = 0;
                    levelBar.DOFillAmount((gameData.currentExp / playerLevelData.levels[_level].exp), 0.5f).OnComplete(() =>
                    {                       
                        // The earned text stays 1.5s, then fades; only then is animating cleared
                        // and the close scheduled.
                        earnedExpText.DOFade(0, 0.5f).SetDelay(1.5f).OnComplete(() =>
                        {
                            animating = false;
                            Invoke("CloseExp", 2);
                        });
                    });
                   
                });
               
            }
            else
            {
             
                // Without a level-up, counter and bar rise together over one second.
                DOTween.To(() => oldExp, x => oldExp = x, gameData.currentExp, 1f).OnUpdate(() => {
                    levelProgressText.text = oldExp.ToString("F0") + " / " + playerLevelData.levels[_level].exp;                   
                });
                levelBar.DOFillAmount((gameData.currentExp / playerLevelData.levels[_level].exp), 1).OnComplete(() => {
                    earnedExpText.DOFade(0, 0.5f).SetDelay(1.5f).OnComplete(() =>
                    {
                        animating = false;
                        Invoke("CloseExp", 2);
                    });
                });
               
            }
           
        }

        /// <summary>
        /// Clears levelBarIsActive at once so a gain during the 0.7s slide-out shows the bar again;
        /// the bar is deactivated when the slide ends.
        /// </summary>
        private void CloseExp()
        {
            levelBarIsActive = false;
            levelNameText.DOFade(0,0.7f);
            levelBar.DOFade(0, 0.7f);
            levelProgressText.DOFade(0, 0.7f);
            levelBgImg.DOFade(0, 0.7f);
            levelBarParent.transform.DOLocalMove(Vector3.up * -200, 0.7f).OnComplete(()=> levelBarParent.SetActive(false));
        }

    }
