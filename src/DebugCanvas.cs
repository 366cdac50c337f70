using UnityEngine.UI;
using UnityEngine;
using TMPro;

/// <summary>
/// Hidden developer panel that opens after a streak of 30 taps, with each gap under two seconds. It
/// shows one tile's state and memory figures.
/// </summary>
public class DebugCanvas : MonoBehaviour
{
        public Transform targetDebugBoard;
        private int m_clickCount;
        public TMP_InputField rowField;
        public TMP_InputField columnField;
        public TextMeshProUGUI debugTextField;
        public Image m_targetImage;

        private bool developerTouched;
        public float remainTime;
        private void Update()
        {
                if (!developerTouched)
                {
                        return;
                }

                // The countdown only runs while a tap streak is active. Reaching zero drops the
                // streak, so counting starts again from zero.
                remainTime -= Time.deltaTime;
                if (remainTime <= 0)
                {
                        developerTouched = false;
                        m_clickCount = 0;
                        return;
                }
        }

        public void IncreaseDebugClick()
        {
                developerTouched = true;
                // Each tap restarts the two-second window, so only the gaps between taps matter,
                // not the total time.
                remainTime = 2.0f;

                m_clickCount++;
                // Every tap from the 30th on re-activates the board until the streak resets.
                if (m_clickCount >= 30)
                {
                        targetDebugBoard.gameObject.SetActive(true);
                }
        }

        public void CloseDebugBoard()
        {
                // Closing also clears the streak, so reopening needs another 30 taps.
                developerTouched = false;
                m_clickCount = 0;
                targetDebugBoard.gameObject.SetActive(false);
        }

        public void RefreshDebugInfo()
        {
                // Both fields must hold integers. int.Parse throws on empty or non-numeric text,
                // and then no text is written.
                int row = int.Parse(rowField.text);
                int column = int.Parse(columnField.text);

                var targetTile = GameManager.Instance.m_tileBoard.GetTileAt(row, column);
                if (targetTile == null)
                {
                        debugTextField.text = string.Format("해당 타일 정보 없음");
                        // Returning here skips the memory lines too, so only the message is shown.
                        return;
                }

                if (targetTile.m_linkedGameObject == null)
                {
                        debugTextField.text = string.Format("해당 타일 정보\nKind: {0}\nColorInfo: {1}\nCount: {2}\n링크된 게임오브젝트 없음",
                                (targetTile.m_kind), targetTile.m_colorInfo, targetTile.m_count);
                        // Clears the preview so the previous tile's sprite does not stay visible.
                        m_targetImage.sprite = null;
                }
                else
                {
                        // Expects an Animator on the linked object. The state lookup below reads
                        // layer 0 only.
                        var animator = targetTile.m_linkedGameObject.GetComponent<Animator>();
                        var stateText = string.Empty;
                        // Maps the current state hash to a readable name. States that are not
                        // listed fall through and show the raw hash number.
                        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.tiyong)
                        {
                                stateText = "Tiyong";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.Clear)
                        {
                                stateText = "Clear";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.Idle)
                        {
                                stateText = "Idle";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.Heart)
                        {
                                stateText = "Heart";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.PortalTiyong)
                        {
                                stateText = "PortalTiyong";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.CantSelect)
                        {
                                stateText = "CantSelect";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.Hint)
                        {
                                stateText = "Hint";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.OutFromPortal)
                        {
                                stateText = "OutFromPortal";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.Destroy)
                        {
                                stateText = "Destroy";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.Flying)
                        {
                                stateText = "Flying";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorHash.IntoPortal)
                        {
                                stateText = "IntoPortal";
                        }
                        else if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("IdleVariation1"))
                        {
                                stateText = "IdleVariation1";
                        }
                        else
                        {
                                stateText = animator.GetCurrentAnimatorStateInfo(0).shortNameHash.ToString();
                        }

                        // This assignment replaces the old text. The collider and memory sections
                        // append to it.
                        debugTextField.text = string.Format("해당 타일 정보\nKind: {0}\nColorInfo: {1}\nCount: {2}\nRuntimeAnimator: {3}\nCurrentState: {4}\nObjectPos:{5}\n",
                                (targetTile.m_kind), targetTile.m_colorInfo, targetTile.m_count, animator.runtimeAnimatorController.name, stateText,
                                targetTile.m_linkedGameObject.transform.position);

                        var collider = targetTile.m_linkedGameObject.GetComponent<Collider2D>();
                        if (collider != null)
                        {
                                debugTextField.text += string.Format("Collider Enabled : {0}, Center:{1}, Extent : {2}",
                                        collider.enabled, collider.bounds.center, collider.bounds.extents);
                        }

                        // The preview needs a child at "Sprites/Base" with a SpriteRenderer.
                        m_targetImage.sprite = targetTile.m_linkedGameObject.transform.Find("Sprites/Base").GetComponent<SpriteRenderer>().sprite;
                }

                // Each figure is shown in bytes, then in whole megabytes by integer division. For
                // example, 52428800 becomes 50, and 1572864 becomes 1.
                debugTextField.text += string.Format("TotalReserved : {0} , {1}\n",
                        UnityEngine.Profiling.Profiler.GetTotalReservedMemory(),
                        UnityEngine.Profiling.Profiler.GetTotalReservedMemory() / 1024 / 1024);

                debugTextField.text += string.Format("UnusedReserved: {0} , {1}\n",
                        UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemory(),
                        UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemory() / 1024 / 1024);

                debugTextField.text += string.Format("Allocated : {0} , {1}\n",
                        UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory(),
                        UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory() / 1024 / 1024);
        }
}
