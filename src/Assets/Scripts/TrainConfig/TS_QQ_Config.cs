/*
 * Declares a configuration type with no members beyond BaseConfig.
 */
using UnityEngine;

public class TS_QQ_Config : BaseConfig
{

}
