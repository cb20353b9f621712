/*
 * The interface that game code uses to drive the HUD: wave and reward display, silver, prompts,
 * player death and mode switches, item and kill counts, and shop state.
 */
using UnityEngine;

namespace GameInterfaces
{
	public interface HUDControlInterface
	{
		void SetWaveNumber( int onslaught, int iScene, int wave_number, int type );
		void SetReward( int get_silver, float reward_rate );
		void SetRewardRate( float reward_rate );
		void AddSilver( int silver );
		void SetPromptMode( int step );
		void PlayerDead();
		void PlayerSwitchMode();

		int CheckButton(float x, float y);

		void ChangeItemCount(int item_id);

		void KillCount(int iKillCount);

		void CanOpenShop(bool b);
		void CloseShop();
	}
}
