/*
 * Registers AutoMapper maps between each detailed DTO and its update or edit DTO. ReverseMap adds
 * the opposite direction, so each pair converts both ways, with properties matched by name.
 */
using AutoMapper;
using SharedModels;
using SharedModels.Vendor;

namespace alriRel.AutoMapper;

public class MapperInitilizer : Profile
{
    public MapperInitilizer()
    {
       CreateMap<DatailedPaybillDto, UpdatePaybillDto>().ReverseMap();
       CreateMap<DetailedUserDto, EditUserDto>().ReverseMap();
       CreateMap<VendorDto, UpdateVendorsDto>().ReverseMap();
       CreateMap<DetailedTransactionDto, UpdateTransactionModelDto>().ReverseMap();
       CreateMap<DetailedAccountDto, UpdateAccountDto>().ReverseMap();
    }
}
