/*
 * Hides its own GameObject on Awake when the UI control table reports the IdInCSV entry as closed.
 */
using UnityEngine;

namespace CardDefense
{
	public class UIControlByCSV : MonoBehaviour
	{
        public int                              IdInCSV;

        void Awake()
        {
            UIControlTable table = DataTable<UIControlTable, UIControlTable.Item>.Instance;

            if (table.IsClose(IdInCSV))
            {
                gameObject.SetActive(false);
            }
        }
	}
}
