using UnityEngine;

/*벽, 바닥, 이동가능한곳 등등을 정하기 위한 타일클래스 */
public class Tile : MonoBehaviour
{

		public int x; //배열내 x값
		public int y; //배열내 y값

		public MakeManager mgr;

		//클릭시 생성 된 타일 생성&지우기


		public void SetTile ()
		{
				// Hands this tile, with its grid indices x and y, to MakeManager.
				mgr.SetTile (this);
		}
}
