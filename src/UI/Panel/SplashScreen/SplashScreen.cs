/*
 * Shows a sequence of splash sprites, each for SPLASH_SHOW_INTERVAL seconds, then raises splash
 * completion and closes itself. Initialize takes the sprites from the FileManager when it returns
 * a collection; otherwise it loads every sprite under Resources Texture/Splash/. It then starts
 * the coroutine that cycles through them.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.SplashScreen
{
    /// <summary>
    /// Defines the <see cref="SplashScreen" />
    /// </summary>
    public class SplashScreen : ObjectPanel
    {
        [SerializeField]
        private Image m_SplashImage;

        private Sprite[] m_splashSprites;

        public override void Initialize()
        {
            base.Initialize();
            var splashImageFromFileManager = ApplicationContainer.Instance.DataBaseHolder.FileManager.LoadSplashImages();
            if (splashImageFromFileManager != null)
            {
                m_splashSprites = splashImageFromFileManager.ToArray();
            }
            else
            {
                m_splashSprites = Resources.LoadAll<Sprite>("Texture/Splash/");
            }
            
            StartCoroutine(ChangeSplashImages());
        
        }

        private IEnumerator ChangeSplashImages()
        {
           
            // Each sprite fades in over 0.1 seconds, stays for one interval, and then has its
            // alpha cut to 0 at once. After the loop, one more interval follows with
            // overrideSprite cleared, so the Image shows its own sprite. With three sprites and a
            // 2 second interval, completion fires after about 8 seconds; with no sprites, only
            // that final interval runs.
            foreach (Sprite publisherSplash in m_splashSprites)
            {

                m_SplashImage.CrossFadeAlpha(1, 0.1f, false);

                m_SplashImage.overrideSprite = publisherSplash;
                yield return new WaitForSeconds
                    (ApplicationContainer.Instance.GlobalConst.SPLASH_SHOW_INTERVAL);
            
                m_SplashImage.CrossFadeAlpha(0, 0, false);
            }
            
            m_SplashImage.CrossFadeAlpha(1, 0.1f, false);
               
            m_SplashImage.overrideSprite = null;
            
            yield return new WaitForSeconds(ApplicationContainer.Instance.GlobalConst.SPLASH_SHOW_INTERVAL);

            
            ApplicationContainer.Instance.EventHolder.OnSplashScreenComplete();
            ApplicationContainer.Instance.EventHolder.OnClosePanel(this);

            
            
        }
    }
}
