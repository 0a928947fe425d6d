namespace CheckUpBE
{
    // Entities that the adapters pass through ICheckUp without reading a member of them.

    /// <summary>检查结果明细</summary>
    public class Tj_check_itemBE { }

    /// <summary>科室小结</summary>
    public class Tj_ks_summaryBE { }

    /// <summary>科室小结明细</summary>
    public class Tj_ks_sumary_detailBE { }

    /// <summary>客户检查核算信息</summary>
    public class ClinetCheckResultBE { }

    /// <summary>健康证</summary>
    public class TJ_REG_JKZBE { }

    /// <summary>团体</summary>
    public class Tt_groupsBE { }
}
