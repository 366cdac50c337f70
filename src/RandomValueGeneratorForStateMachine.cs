using UnityEngine;

public class RandomValueGeneratorForStateMachine : StateMachineBehaviour {

	// 난수 발생시키기 //
	// MAX 값은 실수로 때문에 +1 을 해줘야 한다 //
	public int m_maxRandomValueNotIncluded;	 	// 최대값 입력부분(최대값 포함 x)
	public string TargetState;					// 난수 설정하고자 하는 "STATE"의 이름을 넣어준다.
	private int TargetStateHash;                // 함수 호출시 Hash 로 변화해주기 위해
	public string TargetParameter;				// 난수 이름
	private int TargetParameterHash;            // 함수 호출시 Hash 로 변화해주기 위해
	private bool isInitialized;					// HASH 함수 변환
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		#region HASH　변환부분
		
		// Hashes are computed on first entry only, so changing the names at runtime has no effect.
		if (false == isInitialized)
		{
			isInitialized = true;
			TargetStateHash = Animator.StringToHash(TargetState);		// STATE 를 HASH 하기위해
			TargetParameterHash = Animator.StringToHash(TargetParameter);// 난수 이름을 HASH 하기 위해
		}
		#endregion

		// State 이름이랑 같으면 난수생성
		if (stateInfo.IsName(TargetState))
		{ 
			// The integer Random.Range excludes its upper bound, so a value of 3 gives 0, 1 or 2.
			int nRamdomEffctIndex = Random.Range(0, m_maxRandomValueNotIncluded);		// 난수 생성 MIN 값은 0
			animator.SetInteger(TargetParameterHash, nRamdomEffctIndex);
		}
	}
}
