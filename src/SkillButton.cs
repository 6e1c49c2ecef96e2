using UnityEngine;

public class SkillButton : MonoBehaviour {

	float coolTime;
	float coolTimeMax = 0.5f;
	private UISprite filledSprite;
	bool isCooling = false;
	
	// Use this for initialization
	void Start () {
		filledSprite = GetComponent<UISprite>();
		coolTime = 0.0f;
	}
	
	public bool InUseSkill () {
		// A skill is usable once the timer has run out. Using it restarts the cooldown at
		// coolTimeMax.
		if (coolTime <= 0.0f) {
			coolTime = coolTimeMax;
			isCooling = true;
			return true;
		}
		
		return false; // in cool down
	}

	public void Fire (float newCoolTime) {
		coolTimeMax = newCoolTime;
		coolTime = coolTimeMax;
		isCooling = true;
	}

	// Update is called once per frame
	void Update () {
		
		if (isCooling) {
			if (coolTime > 0.0f) {
				coolTime -= Time.deltaTime;
				
				// This simplifies to coolTime / coolTimeMax. For example, 0.25 s left of 0.5 gives
				// a fill of 0.5, shrinking to 0 as the cooldown ends.
				float percent = 1.0f - (coolTimeMax - coolTime) / coolTimeMax;
				filledSprite.fillAmount = percent;
			}
			else {
				isCooling = false;
				filledSprite.fillAmount = 0.0f;
			}
		}
	}
}
