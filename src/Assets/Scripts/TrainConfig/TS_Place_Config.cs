/*
 * Declares a configuration type that adds no members to BaseConfig.
 */
using UnityEngine;

public class TS_Place_Config : BaseConfig
{

}
