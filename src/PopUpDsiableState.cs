using UnityEngine;

public class PopUpDsiableState : StateMachineBehaviour {

	// 팝업 Destory 는 코루틴에서 실행중인 모든 것을 Destroy 시키기 때문에
	// 애니메이터 이벤트에 메시드를 삽입하여 동작시키면 팝업이 여는 도중에 Destory가 될 수 있다. 
	// 이벤트 시작에 오브젝트 구조물을 비활성 시키고 다시 팝업이 켜질 경우 RESET 하여 사용함. //
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Deactivates rather than destroys the popup, so it can be reset and shown again.
		animator.gameObject.SetActive(false);
	}
}
