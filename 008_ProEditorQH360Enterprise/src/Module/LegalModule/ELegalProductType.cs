/*
 * Defines the legal product types an order can be placed for, each tied to a fixed numeric code;
 * None = 0 marks no valid type, and the real codes run from 800001 to 800022 with 800004 unused.
 */
namespace Pro.EditorQH360Enterprise.Module.LegalModule
{
    // 下订单的类型
    public enum ELegalProductType
    {
        // 无效定义
        None = 0,
        PersonalLegalAdvice = 800001,       // 个人在线法律顾问－咨询（5次）
        CompanyLegalAdvice = 800002,        // 企业在线法律顾问－咨询（5次）
        /// <summary>
        /// From here, document products come in Scrutiny/Daixie pairs on consecutive codes, except
        /// this first pair, which skips 800004.
        /// </summary>
        CompnaySetupPapersScrutiny = 800003,// 企业设立及名称使用文件－审核
        CompnaySetupPapersDaixie = 800005,  // 企业设立及名称使用文件－代写
        ExecutiveUsePapersScrutiny = 800006,// 高管任用文件－审核
        ExecutiveUsePapersDaixie = 800007,  // 高管任用文件－代写
        PersonnelSystemScrutiny = 800008,   // 人事制度/用工文件-审核
        PersonnelSystemDaixie = 800009,     // 人事制度/用工文件-代写
        LaborContractScrutiny = 800010,     // 劳动合同变更及随手单-审核
        LaborContractDaixie = 800011,       // 劳动合同变更及随手单-代写
        RegulationsScrutiny = 800012,       // 公司规定文件－审核
        RegulationsDaixie = 800013,         // 公司规定文件－代写
        ContractsScrutiny = 800014,         // 合同协议－审核
        ContractsDaixie = 800015,           // 合同协议－代写
        BorrowingContractsScrutiny = 800016,// 借款合同/担保合同/夫妻共同债务承担文件－审核
        BorrowingContractsDaixie = 800017,  // 借款合同/担保合同/夫妻共同债务承担文件－代写
        AttorneyLetter = 800018,            // 律师函
        CompanyStatement = 800019,          // 企业合规声明（PDF）
        /// <summary>
        /// The three plans take the last codes, 800020 to 800022.
        /// </summary>
        PlanA = 800020,                     // 方案一
        PlanB = 800021,                     // 方案二
        PlanC = 800022,                     // 方案三
    }
}
