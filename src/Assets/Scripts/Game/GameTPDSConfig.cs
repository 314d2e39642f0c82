/*
 * Runs a pair-matching round of face-down picture cards. CreateTex picks 10 distinct picture ids,
 * assigns each to two shuffled slots, loads the pictures and wires the card and next-button
 * clicks. OnClickImage flips up to two cards. Once two are chosen, JustfiyImage runs as a
 * coroutine on the supplied MonoBehaviour. A matching pair stays face up and is counted. A
 * mismatch is turned back after 1.5 seconds, and OnFinished clears the selection when the
 * flip-back tween ends. When isSuccess reports 10 matches, progress stops and the Next panel
 * appears.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GameTPDSConfig : BaseConfig
{
    private int _smallWidth;

    private int _smallHeight;

    private int _imageIndex;

    private int successNum;

    public itemInfo ImageInfoChooseOne;

    public itemInfo ImageInfoChooseTwo;

    private GameSettingItem _GameSetting;

    private MonoBehaviour _behaviour;

    private GameObject _parent;

    private int _Texwidth = 1024;

    private int _Texheight = 1024;

    public void CreateTex(GameObject item, GameSettingItem gamesettingitem, MonoBehaviour behaviour, UIEventListener.VoidDelegate nextclick)
    {
        _parent = item;
        _GameSetting = gamesettingitem;
        successNum = 0;
        _behaviour = behaviour;
        itemInfo[] items = _parent.transform.Find("Grid").GetComponentsInChildren<itemInfo>();
        // Ordering by fresh Guid keys shuffles the ids, and Take(10) then gives 10 distinct ids
        // from 1 to 79.
        int[] imageIds = Enumerable.Range(1, 79).ToArray().OrderBy((int x) => Guid.NewGuid()).Take(10)
            .ToArray();
        int[] order = Enumerable.Range(0, 20).ToArray().OrderBy(delegate(int x)
        {
            return Guid.NewGuid();
        })
            .ToArray();
        for (int i = 0; i < items.Length; i++)
        {
            // order is a permutation of 0 to 19, so order[i] / 2 hits each of 0 to 9 exactly
            // twice. For example, the slots holding 6 and 7 both get imageIds[3]. The Grid must
            // have no more than 20 cards.
            items[i]._id = imageIds[order[i] / 2];
            Texture texture = Resources.Load("texture/game/tupiandashi/" + items[i]._id) as Texture;
            items[i].transform.Find("Tex").GetComponent<UITexture>().mainTexture = texture;
            UIEventListener.Get(items[i].gameObject).onClick = OnClickImage;
        }
        UIEventListener.Get(_parent.transform.Find("Next/btn").gameObject).onClick = nextclick;
    }

    public void OnPassTime()
    {
        _parent.transform.Find("Next").gameObject.SetActive(value: true);
        _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = "您已超时，按继续重新开始";
        _parent.transform.Find("Next/Label").GetComponent<UILabel>().color = Color.red;
    }

    private void OnClickImage(GameObject obj)
    {
        if (!_GameSetting.GameStart)
        {
            return;
        }
        itemInfo info = obj.GetComponent<itemInfo>();
        // While two cards are selected, further clicks are ignored. Both slots stay filled until
        // OnPeidui or OnFinished clears them.
        if (info == null || (ImageInfoChooseOne != null && ImageInfoChooseTwo != null))
        {
            return;
        }
        // A card that is already face up is not selected again, so one card can never fill both
        // slots.
        if (!info.isShow)
        {
            // The picture tweens to face the viewer while the back turns to 90 degrees about Y and
            // goes edge-on, which reads as a flip.
            TweenRotation.Begin(obj.transform.Find("Tex").gameObject, 0.2f, Quaternion.Euler(0f, 0f, 0f), 0.2f);
            TweenRotation.Begin(obj.transform.Find("bg").gameObject, 0.2f, Quaternion.Euler(0f, 90f, 0f), 0f);
            info.isShow = true;
            if (ImageInfoChooseOne == null)
            {
                ImageInfoChooseOne = info;
            }
            else
            {
                ImageInfoChooseTwo = info;
            }
        }
        if (ImageInfoChooseOne != null && ImageInfoChooseTwo != null)
        {
            // Coroutines need a MonoBehaviour host, which CreateTex receives as behaviour.
            _behaviour.StartCoroutine(JustfiyImage());
        }
    }

    private IEnumerator JustfiyImage()
    {
        if (ImageInfoChooseOne._id == ImageInfoChooseTwo._id)
        {
            OnPeidui();
            // 10 matches means every one of the 10 picked ids has been paired.
            if (isSuccess())
            {
                _GameSetting.StopProgress();
                _parent.transform.Find("Next").gameObject.SetActive(value: true);
                _parent.transform.Find("Next/Label").GetComponent<UILabel>().text = "恭喜,成功完成,点击继续可以进入下一局";
            }
            yield return null;
        }
        else
        {
            // The mismatched pair stays visible for 1.5 seconds. Both selection slots stay filled
            // meanwhile, which blocks further clicks.
            yield return new WaitForSeconds(1.5f);
            TweenRotation.Begin(ImageInfoChooseOne.transform.Find("Tex").gameObject, 0.2f, Quaternion.Euler(0f, 90f, 0f), 0f);
            TweenRotation.Begin(ImageInfoChooseOne.transform.Find("bg").gameObject, 0.2f, Quaternion.Euler(0f, 0f, 0f), 0.2f);
            // Only the first card's tween carries the callback, and OnFinished resets both cards.
            ImageInfoChooseOne.transform.Find("Tex").GetComponent<TweenRotation>().SetTweenFinished(OnFinished);
            TweenRotation.Begin(ImageInfoChooseTwo.transform.Find("Tex").gameObject, 0.2f, Quaternion.Euler(0f, 90f, 0f), 0f);
            TweenRotation.Begin(ImageInfoChooseTwo.transform.Find("bg").gameObject, 0.2f, Quaternion.Euler(0f, 0f, 0f), 0.2f);
        }
    }

    private void OnPeidui()
    {
        ImageInfoChooseOne.isShow = true;
        ImageInfoChooseTwo.isShow = true;
        // Removing the callback stops later tweens on this matched card from calling OnFinished.
        ImageInfoChooseOne.transform.Find("Tex").GetComponent<TweenRotation>().SetTweenFinished(null);
        ImageInfoChooseOne = null;
        ImageInfoChooseTwo = null;
        successNum++;
    }

    private void OnFinished(GameObject obj)
    {
        // Marking the cards hidden again lets them be clicked and selected later.
        ImageInfoChooseOne.isShow = false;
        ImageInfoChooseTwo.isShow = false;
        ImageInfoChooseOne.transform.Find("Tex").GetComponent<TweenRotation>().SetTweenFinished(null);
        ImageInfoChooseOne = null;
        ImageInfoChooseTwo = null;
    }

    public bool isSuccess()
    {
        return successNum >= 10;
    }
}
