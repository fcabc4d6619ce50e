using UnityEngine;

public class Doll : MonoBehaviour {
    const string kSkinDirectory = "Doll";
    // How far the nocked arrow is drawn back at full power.
    const float kDrawLength = 30f;

    [SerializeField]
    GameObject poseRun;
    [SerializeField]
    GameObject poseAim;
    [SerializeField]
    GameObject poseDie;

    // The bow arm, pointing along x when level; the nocked arrow is its child.
    [SerializeField]
    Transform bow;
    [SerializeField]
    GameObject nockedArrow;

    // The sprites that wear the skin, and the skins (pngs under Resources/Doll) to pick from.
    [SerializeField]
    tk2dSprite[] skinSprites;
    [SerializeField]
    string[] skins;

    int skinIndex = -1;

    public void PoseRun() {
        ShowPose(poseRun);
    }

    public void PoseAim() {
        ShowPose(poseAim);
    }

    public void PoseDie() {
        ShowPose(poseDie);
    }

    void ShowPose(GameObject pose) {
        poseRun.SetActive(pose == poseRun);
        poseAim.SetActive(pose == poseAim);
        poseDie.SetActive(pose == poseDie);
    }

    // angle: radians from straight up towards the unit's front (as the arrow's direction); power: 0 to 1.
    public void SetAim(float angle, float power) {
        bow.localEulerAngles = new Vector3(0, 0, 90f - angle * Mathf.Rad2Deg);
        nockedArrow.transform.localPosition = new Vector3(-kDrawLength * Mathf.Clamp01(power), 0, 0);
    }

    public void SetArrow() {
        nockedArrow.transform.localPosition = Vector3.zero;
        nockedArrow.SetActive(true);
    }

    public void ReleaseArrow(bool isReleased) {
        nockedArrow.transform.localPosition = Vector3.zero;
        nockedArrow.SetActive(!isReleased);
    }

    // Dresses the unit in another of its skins.
    public void SwitchSkin() {
        if (skins.Length == 0) {
            return;
        }
        int newIndex = Random.Range(0, skins.Length);
        if (skins.Length > 1 && newIndex == skinIndex) {
            newIndex = (newIndex + 1) % skins.Length;
        }
        skinIndex = newIndex;
        foreach (tk2dSprite sprite in skinSprites) {
            KJRender.SetSprite(sprite, skins[skinIndex], kSkinDirectory);
        }
    }
}
